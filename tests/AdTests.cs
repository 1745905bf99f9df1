using System;
using System.Globalization;
using System.IO;
using Prime31;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The online services the Grid's workers start: ads, analytics and the sign-in (the
/// finish's leaderboard score is tried in FinishTests).
/// </summary>
public class AdTests : GameTest {

	static PersistentConfiguration Saved {
		get { return Grid.Instance.PlayerPrefsHelper.PersistentConfiguration; }
	}

	static AvatarController Avatar {
		get { return MenuTests.Avatar; }
	}

	static float MasterVolume {
		get { return SoundTests.Mixer("MasterVolume"); }
	}

	/// <summary>
	/// Boots with these ad conditions in the file the AdController downloads at start, until arrived.
	/// </summary>
	void BootWithAdConditions(string json, Func<AdController, bool> arrived) {
		GameSetup.Configure(DataPath, false);
		File.WriteAllText(GameSetup.AdConditionsPath, json);
		GameSetup.RegisterScenes();
		Host.Boot();
		StepUntil(() => Find<Grid>() != null && arrived(Grid.Instance.AdController));
		Host.Run(1f);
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
		for (int i = 0; i < 300 && !condition(); i++) {
			Host.Step();
		}
	}

	[Fact]
	public void InterstitialShowsAfterCountedPlaysAndARewardedAdRestartsTheCount() {
		Boot();
		AdController ads = Grid.Instance.AdController;
		Assert.Equal(5, ads.PlaysBeforeAd);
		// Starting a level counts as a play.
		StartLevel("Forest_Level1");
		Assert.Equal(4, ads.PlaysBeforeAd);
		UI.TryToShowAdd();
		UI.TryToShowAdd();
		Assert.Equal(2, ads.PlaysBeforeAd);

		// The countdown reaches 0 after five plays; the sixth only marks that ads have started, so
		// the first ad shows on the seventh (3 plays already made).
		Assert.Equal(4, PlaysUntilAnAd(10));
		Assert.True(UI.PreloaderView.activeSelf);
		Assert.Equal(AvatarStates.Pause, Avatar.publicCurrentState);
		StepUntil(() => MasterVolume == -80f);
		Assert.Equal(-80f, MasterVolume);
		StepUntil(() => !UI.PreloaderView.activeSelf);
		Assert.Equal(-10f, MasterVolume);
		Assert.Equal(AvatarStates.Idle, Avatar.publicCurrentState);
		Assert.Equal(5, ads.PlaysBeforeAd);

		Assert.Equal(6, PlaysUntilAnAd(10));
		StepUntil(() => !UI.PreloaderView.activeSelf);

		// A watched rewarded ad pays its coins and starts the count again.
		UI.TryToShowAdd();
		UI.TryToShowAdd();
		Assert.Equal(3, ads.PlaysBeforeAd);
		UI.Retry_OnUseAdClick();
		Assert.Equal(-80f, MasterVolume);
		StepUntil(() => !UI.PreloaderView.activeSelf);
		Assert.Equal(10, MenuTests.Prefs.TotalCurrency);
		Assert.Equal(5, ads.PlaysBeforeAd);

		MenuTests.Prefs.PurchasedRemoveAds = true;
		Assert.Equal(0, PlaysUntilAnAd(15));
	}

	[Fact]
	public void AdConditionsDownloadedAtStartAreKeptForTheNextStart() {
		BootWithAdConditions("{\"playsBeforeFirstAd\": 2, \"playsBetweenAds\": 3, \"coinsForIncetivisedAd\": 25, \"coinsToRetry\": 7}", ads => ads.coinsToRetry == 7);
		AdController ads = Grid.Instance.AdController;
		Assert.Equal(new[] { 2, 3, 25, 7 }, new[] { ads.playsBeforeFirstAd, ads.playsBetweenAds, ads.coinsForIncentivised, ads.coinsToRetry });
		Assert.True(Saved.DidDownloadAdConfiguration);
		Assert.Equal(2, ads.PlaysBeforeAd);

		// Next start the download fails: the saved conditions stand, not the bundled string's.
		Relaunch();
		BootWithAdConditions("", ads => true);
		ads = Grid.Instance.AdController;
		Assert.Equal(new[] { 2, 3, 25, 7 }, new[] { ads.playsBeforeFirstAd, ads.playsBetweenAds, ads.coinsForIncentivised, ads.coinsToRetry });
		Assert.Equal(7, Saved.CoinsToRetry);
	}

	[Fact]
	public void BadAdConditionsJsonLeavesTheSavedConditions() {
		// The fields read before the missing key do change: that tells the download came.
		BootWithAdConditions("{\"playsBeforeFirstAd\": 2, \"playsBetweenAds\": 3}", ads => ads.playsBetweenAds == 3);
		Assert.False(Saved.DidDownloadAdConfiguration);
		Assert.Equal(new[] { 5, 5, 10, 5 }, new[] { Saved.PlaysBeforeFirstAd, Saved.PlaysBetweenAds, Saved.CoinsForIncentivised, Saved.CoinsToRetry });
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

		Assert.Equal(AvatarStates.Finish, Avatar.publicCurrentState);
		// The analytics stand-in only logs what it is sent, so its lines are the record.
		string sent = console.ToString();
		Assert.Contains("Analytics event StartLevel {Level index in game: 2, Scene name: Forest2}", sent);
		string time = Convert.ToString(Avatar.currentLevelPlayTime, CultureInfo.InvariantCulture);
		Assert.Contains("Analytics event FinishLevel {Time to finish: " + time + ", Level index in game: 2, Scene name: Forest2, Deaths number: 0}", sent);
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
		StepUntil(() => Find<Grid>() != null && Saved.DidDownloadAdConfiguration);
		Assert.True(Saved.DidDownloadAdConfiguration);
		Assert.False(SignedIn);

		// The ad worker called back as its download was parsed; the analytics worker never does, so
		// the sign-in waits for its 3 s timeout (180 frames).
		int frames = 0;
		while (!SignedIn && frames < 400) {
			Host.Step();
			frames++;
		}
		Assert.InRange(frames, 179, 184);
	}
}
