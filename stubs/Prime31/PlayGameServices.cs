// Stand-in for Prime31's Play Game Services plugin (Prime31.PlayGameServices): plain sign-in and
// leaderboards that keep the best submitted score per leaderboard id.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class PlayGameServices
	{
		static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
		static bool signedIn;

		static PlayGameServices()
		{
			StandIn.Host.Resetting += () => { bestScores.Clear(); signedIn = false; };
		}

		public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
		{
			Debug.Log("PlayGameServices: init " + clientId);
		}

		public static void attemptSilentAuthentication()
		{
			signedIn = true;
			Debug.Log("PlayGameServices: signed in");
		}

		public static void submitScore(string leaderboardId, long score, string scoreTag)
		{
			long best;
			if (!bestScores.TryGetValue(leaderboardId, out best) || score > best)
				bestScores[leaderboardId] = score;
		}

		public static void showLeaderboard(string leaderboardId)
		{
			long? best = BestScore(leaderboardId);
			Debug.Log("PlayGameServices: leaderboard " + leaderboardId + (signedIn ? "" : " (signed out)") + ", best score: " + (best.HasValue ? best.Value.ToString() : "none"));
		}

		// Stand-in only (for tests): the best score submitted to that leaderboard, or null.
		public static long? BestScore(string leaderboardId)
		{
			long best;
			return bestScores.TryGetValue(leaderboardId, out best) ? best : (long?)null;
		}
	}
}
