using System;
using System.Globalization;
using System.IO;
using Prime31;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The online services the Grid's workers start: ads (job 17), analytics (job 18), sign-in and
/// leaderboards (job 19).
/// </summary>
public class AdTests : GameTest {

	const string LeaderboardId = "YOUR_LEADERBOARD_ID";

	static PersistentConfiguration Saved {
		get { return Grid.Instance.PlayerPrefsHelper.PersistentConfiguration; }
	}

	static AvatarController Avatar {
		get { return Grid.Instance.LevelLoadingManager.avatarController; }
	}

	static float MasterVolume {
		get {
			float value;
			Grid.Instance.SoundController.MasterAudioMixer.GetFloat("MasterVolume", out value);
			return value;
		}
	}

	static void StartLevel(string button) {
		Click("StartPlayButton");
		Host.Run(1f);
		Click(button);
		Host.Run(2f);
	}

	/// <summary>
	/// Boots with these ad conditions in the file the AdController downloads at start.
	/// </summary>
	void BootWithAdConditions(string json) {
		GameSetup.Configure(DataPath, false);
		File.WriteAllText(GameSetup.AdConditionsPath, json);
		GameSetup.RegisterScenes();
		Host.Boot();
		Host.Run(4f);
	}

	/// <summary>
	/// Plays (as each death does) until an ad shows; the number of plays it took.
	/// </summary>
	static int PlaysUntilAnAd(int most) {
		for (int plays = 1; plays <= most; plays++) {
			bool shown = UI.TryToShowAdd();
			Host.Step();
			if (shown) {
				return plays;
			}
		}
		return 0;
	}

	static void StepUntil(Func<bool> condition) {
		for (int i = 0; i < 30 && !condition(); i++) {
			Host.Step();
		}
	}

	[Fact]
	public void InterstitialCountsPlaysToTheFirstAdThenBetweenAds() {
		Boot();
		StartLevel("Forest_Level1");
		AdController ads = Grid.Instance.AdController;
		Assert.Equal(5, ads.PlaysBeforeAd);
		for (int i = 0; i < 3; i++) {
			UI.TryToShowAdd();
		}
		Assert.Equal(2, ads.PlaysBeforeAd);

		// The countdown reaches 0 after five plays; the sixth only marks that ads have started, so
		// the first ad shows on the seventh (3 plays already made).
		Assert.Equal(4, PlaysUntilAnAd(10));
		Assert.True(Grid.Instance.GameUIController.PreloaderView.activeSelf);
		Assert.Equal(AvatarStates.Pause, Avatar.publicCurrentState);
		StepUntil(() => MasterVolume == -80f);
		Assert.Equal(-80f, MasterVolume);
		StepUntil(() => !UI.PreloaderView.activeSelf);
		Assert.Equal(-10f, MasterVolume);
		Assert.Equal(AvatarStates.Idle, Avatar.publicCurrentState);
		Assert.Equal(5, ads.PlaysBeforeAd);

		Assert.Equal(6, PlaysUntilAnAd(10));
		StepUntil(() => !UI.PreloaderView.activeSelf);
		Grid.Instance.PlayerPrefsHelper.PurchasedRemoveAds = true;
		Assert.Equal(0, PlaysUntilAnAd(15));
	}

	[Fact]
	public void AdConditionsDownloadedAtStartAreKeptForTheNextStart() {
		BootWithAdConditions("{\"playsBeforeFirstAd\": 2, \"playsBetweenAds\": 3, \"coinsForIncetivisedAd\": 25, \"coinsToRetry\": 7}");
		AdController ads = Grid.Instance.AdController;
		Assert.Equal(new[] { 2, 3, 25, 7 }, new[] { ads.playsBeforeFirstAd, ads.playsBetweenAds, ads.coinsForIncentivised, ads.coinsToRetry });
		Assert.True(Saved.DidDownloadAdConfiguration);
		Assert.Equal(2, ads.PlaysBeforeAd);

		// Next start the download fails: the saved conditions stand, not the bundled string's.
		Host.Quit();
		Host.Reset();
		BootWithAdConditions("");
		ads = Grid.Instance.AdController;
		Assert.Equal(new[] { 2, 3, 25, 7 }, new[] { ads.playsBeforeFirstAd, ads.playsBetweenAds, ads.coinsForIncentivised, ads.coinsToRetry });
		Assert.Equal(7, Saved.CoinsToRetry);
	}

	[Fact]
	public void BadAdConditionsJsonLeavesTheSavedConditions() {
		BootWithAdConditions("{\"playsBeforeFirstAd\": 2, \"playsBetweenAds\": 3}");
		Assert.False(Saved.DidDownloadAdConfiguration);
		Assert.Equal(new[] { 5, 5, 10, 5 }, new[] { Saved.PlaysBeforeFirstAd, Saved.PlaysBetweenAds, Saved.CoinsForIncentivised, Saved.CoinsToRetry });
	}

	[Fact]
	public void WatchedRewardedAdPaysItsCoins() {
		Boot();
		StartLevel("Forest_Level1");
		Grid.Instance.PlayerPrefsHelper.TotalCurrency = 3;
		Assert.True(Grid.Instance.AdController.CanShowIncentivised());

		UI.Retry_OnUseAdClick();
		Assert.True(UI.PreloaderView.activeSelf);
		Assert.Equal(-80f, MasterVolume);
		StepUntil(() => !UI.PreloaderView.activeSelf);
		Assert.Equal(13, Grid.Instance.PlayerPrefsHelper.TotalCurrency);
		Assert.Equal(-10f, MasterVolume);
		Assert.Equal(AvatarStates.Idle, Avatar.publicCurrentState);
	}

	[Fact]
	public void LevelStartAndFinishAreReportedWithTheLevelsData() {
		Boot();
		Grid.Instance.PlayerPrefsHelper.UnlockDependenciesForFinishedLevel(0, 0);
		StringWriter console = new StringWriter();
		TextWriter standardOutput = Console.Out;
		Console.SetOut(console);
		try {
			StartLevel("Forest_Level2");
			// Across to the right wall, and back from it to the exit.
			Host.Tap();
			Host.Run(0.5f);
			StepUntil(() => Avatar.publicCurrentState == AvatarStates.Sliding);
			Host.Tap();
			Host.Run(1f);
			StepUntil(() => Avatar.publicCurrentState == AvatarStates.Finish);
		}
		finally {
			Console.SetOut(standardOutput);
		}

		// The analytics stand-in only logs what it is sent, so its lines are the record.
		string sent = console.ToString();
		Assert.Contains("Analytics event StartLevel {Level index in game: 2, Scene name: Forest2}", sent);
		string time = Convert.ToString(Avatar.currentLevelPlayTime, CultureInfo.InvariantCulture);
		Assert.Contains("Analytics event FinishLevel {Time to finish: " + time + ", Level index in game: 2, Scene name: Forest2, Deaths number: 0}", sent);
		Assert.True(Avatar.currentLevelPlayTime > 1f);
	}

	[Fact]
	public void FinishedLevelScoreReachesTheLeaderboard() {
		Boot(development: true);
		StartLevel("Forest_Level1");
		Click("PauseButton");
		Click("FinishLevelButton");
		Host.Run(0.5f);

		Assert.Equal(UIStates.Finish, UI.publicCurrentState);
		Assert.Equal(100, Grid.Instance.PlayerPrefsHelper.TotalScore);
		Assert.Equal(100L, PlayGameServices.BestScore(LeaderboardId));
	}

	static bool SignedIn {
		// The sign-in stand-in has no public accessor for it.
		get { return (bool)typeof(PlayGameServices).GetField("signedIn", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null); }
	}

	[Fact]
	public void WorkSpacerSignsInAfterTheAdWorkerCallsBackAndTheAnalyticsTimeout() {
		GameSetup.Configure(DataPath, false);
		GameSetup.RegisterScenes();
		Host.Boot();
		int frame = 0, downloaded = 0, signedIn = 0;
		while (signedIn == 0 && frame < 600) {
			Host.Step();
			frame++;
			if (downloaded == 0 && Find<Grid>() != null && Saved.DidDownloadAdConfiguration) {
				downloaded = frame;
			}
			if (SignedIn) {
				signedIn = frame;
			}
		}

		// The ad worker calls back once its download is parsed; the analytics worker never does, so
		// the sign-in waits for its 3 s timeout (180 frames).
		Assert.InRange(downloaded, 1, 30);
		Assert.InRange(signedIn - downloaded, 179, 184);
	}
}
