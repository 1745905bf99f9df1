// Stand-in for the Heyzap ads SDK (HeyzapAds, HZInterstitialAd, HZIncentivizedAd): a plain ad
// service that shows nothing; Fetch makes an ad available and Show plays it, reporting each state
// to the display listener on later frames, as the SDK does.
using System;
using UnityEngine;

namespace Heyzap
{
	public class HeyzapAds
	{
		internal static bool started;

		static HeyzapAds()
		{
			StandIn.Host.Resetting += () => started = false;
		}

		/// <summary>
		/// The options argument is ignored in this stub, which only records that Start was called;
		/// the SDK reads it as start flags.
		/// </summary>
		public static void Start(string publisherId, int options)
		{
			started = true;
			Debug.Log("Heyzap: started for publisher " + publisherId);
		}

		public static void ShowMediationTestSuite()
		{
			// Only logs in this stub; the SDK opens its mediation test suite screen.
			Debug.Log("Heyzap: mediation test suite (nothing to show in the stand-in)");
		}
	}

	// One ad slot's state: availability and listener.
	internal sealed class HZAdSlot
	{
		const string tag = "default";
		readonly string kind;
		readonly bool rewarded;
		bool available;
		internal Action<string, string> listener;

		internal HZAdSlot(string kind, bool rewarded)
		{
			this.kind = kind;
			this.rewarded = rewarded;
			StandIn.Host.Resetting += () => { available = false; listener = null; };
		}

		internal bool IsAvailable { get { return available; } }

		internal void Fetch()
		{
			if (!HeyzapAds.started)
			{
				Debug.LogWarning("Heyzap: " + kind + " fetch before HeyzapAds.Start");
				return;
			}
			Later(() => { available = true; Report("available"); });
		}

		internal void Show()
		{
			if (!available)
			{
				Later(() => Report("failed"));
				return;
			}
			available = false;
			Debug.Log("Heyzap: showing " + kind + " ad");
			if (rewarded)
				Later(() => Report("show"), () => Report("audio_starting"), () => Report("audio_finished"),
					() => Report("incentivized_result_complete"), () => Report("hide"));
			else
				Later(() => Report("show"), () => Report("audio_starting"), () => Report("audio_finished"),
					() => Report("hide"));
		}

		void Later(params Action[] steps)
		{
			StandIn.PackageRunner.Frames(steps);
		}

		void Report(string adState)
		{
			if (listener != null)
				listener(adState, tag);
		}
	}

	public class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		static readonly HZAdSlot slot = new HZAdSlot("interstitial", false);

		public static void Fetch() { slot.Fetch(); }
		public static bool IsAvailable() { return slot.IsAvailable; }
		public static void Show() { slot.Show(); }
		public static void SetDisplayListener(AdDisplayListener listener)
		{
			slot.listener = listener == null ? null : new Action<string, string>(listener);
		}
	}

	public class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		static readonly HZAdSlot slot = new HZAdSlot("incentivized", true);

		public static void Fetch() { slot.Fetch(); }
		public static bool IsAvailable() { return slot.IsAvailable; }
		public static void Show() { slot.Show(); }
		public static void SetDisplayListener(AdDisplayListener listener)
		{
			slot.listener = listener == null ? null : new Action<string, string>(listener);
		}
	}
}
