/*
 * Drives the menu through its named buttons as a player would, then checks the UI controller's
 * state, the views it shows and what PlayerPrefsHelper holds. Each test starts from GameTest's
 * fresh process, clicks objects by name through Host, and runs game time with Host.Run so that
 * tweens and scene loads finish before the asserts. The internal helpers below reach the Grid
 * singleton's helpers and the saved level data, and FinishTests calls them too, so changing how
 * they look things up affects both classes. Some tests restart over the same data folder to check
 * what was saved.
 */
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu, played through its buttons: boot, the start screen, world select, characters,
/// starting a level, pause, settings and the shop.
/// </summary>
public class MenuTests : GameTest {

	/// <summary>
	/// Read through Grid.Instance on every access, so after Restart it reaches the helper of the
	/// new process rather than one held from before.
	/// </summary>
	internal static PlayerPrefsHelper Prefs {
		get { return Grid.Instance.PlayerPrefsHelper; }
	}

	/// <summary>
	/// Taken from the level loading manager at each call, so it is the avatar of whatever level is
	/// loaded at that moment; tests that leave for the menu check the avatar is gone with Find
	/// instead.
	/// </summary>
	internal static AvatarController Avatar {
		get { return Grid.Instance.LevelLoadingManager.avatarController; }
	}

	/// <summary>
	/// Indexes the persisted configuration by world, then level, both counted from zero: Level(0,
	/// 1) is the level the Forest_Level2 button opens. Tests write to the returned object to set up
	/// progress before they click.
	/// </summary>
	internal static LevelInfoSerialisable Level(int world, int level) {
		return Prefs.PersistentConfiguration.GameWorlds[world].WorldLevels[level];
	}

	/// <summary>
	/// GameObject.Find sees only active objects, so looking up a hidden button or label gives null
	/// and GetComponent then throws; tests read names only on the screen that shows them.
	/// </summary>
	internal static T Get<T>(string name) where T : Component {
		return GameObject.Find(name).GetComponent<T>();
	}

	internal static string Label(string name) {
		return Get<Text>(name).text;
	}

	/// <summary>
	/// Reads Button.interactable, not whether a click does anything; where a greyed button must
	/// also refuse the click, tests pair it with Host.Click returning false.
	/// </summary>
	internal static bool Interactable(string name) {
		return Get<Button>(name).interactable;
	}

	/// <summary>
	/// Reads an exposed mixer parameter in decibels. The bool that GetFloat returns is ignored, so
	/// an unknown name does not fail here and only the asserted decibel values catch it.
	/// </summary>
	static float Mixer(string parameter) {
		float value;
		Grid.Instance.SoundController.MasterAudioMixer.GetFloat(parameter, out value);
		return value;
	}

	[Fact]
	public void SplashLoadsTheMainSceneWhoseMenuStartsOnTheStartScreen() {
		Boot();
		// Build index 1 is the scene after the splash at 0. One loaded scene and no
		// SplashScreenBehavior show the splash was replaced, not kept beside it.
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal(1, SceneManager.sceneCount);
		Assert.Null(Find<SplashScreenBehavior>());
		Assert.Equal(UIStates.Start, UI.publicCurrentState);
		Assert.True(UI.StartView.activeSelf);
		Assert.False(UI.WorldSelectView.activeSelf);
	}

	[Fact]
	public void StartIntroEndsWithTheTitleAtRestAndItsButtonsOpenTheirScreens() {
		Boot();
		// The title has fallen onto the character, which is squashed; the chain shows.
		Assert.Equal(500f, UI.TitleRT.anchoredPosition.y, 1);
		// A background scale of exactly 1 marks the intro zoom as finished; in
		// PlayBeforeTheIntroEndsSkipsItToItsEnd it is still above 1.01 one second in.
		Assert.Equal(1f, UI.BackgroundRT.localScale.x, 3);
		Assert.True(UI.CharacterSquashedGO.activeSelf);
		Assert.False(UI.CharacterAnimator.gameObject.activeSelf);
		Assert.True(UI.ChainImage.enabled);

		// Settings and the shop open over the start screen and go back to it.
		Click("StartSettingsButton");
		Assert.Equal(UIStates.Settings, UI.publicCurrentState);
		Assert.True(UI.SettingsWiew.activeSelf);
		Assert.True(UI.BackgroundRT.gameObject.activeSelf);
		Click("SettingsBackButton");
		Assert.Equal(UIStates.Start, UI.publicCurrentState);
		Click("StartShopButton");
		Assert.Equal(UIStates.Shop, UI.publicCurrentState);
		Assert.True(UI.ShopView.activeSelf);
		Click("ShopBackButton");
		Assert.Equal(UIStates.Start, UI.publicCurrentState);
		Assert.False(UI.ShopView.activeSelf);

		Click("StartPlayButton");
		// One second lets the transition to world select finish before its view and the start
		// screen's hidden pieces are checked.
		Host.Run(1f);
		Assert.Equal(UIStates.WorldSelect, UI.publicCurrentState);
		Assert.True(UI.WorldSelectView.activeSelf);
		Assert.False(UI.TitleRT.gameObject.activeSelf);
		Assert.False(UI.CharacterSquashedGO.activeSelf);
	}

	[Fact]
	public void TitleLandingShakesTheSettingsShopAndPlayButtons() {
		// Boots by hand rather than through Boot, whose 4 s run would pass the landing. The loop
		// steps frame by frame, up to 600 frames, until the Grid exists and the squashed character
		// shows.
		GameSetup.Configure(DataPath, false);
		GameSetup.RegisterScenes();
		Host.Boot();
		// Find<Grid>() is tested first, so UI, which goes through Grid.Instance, is read only once
		// the main scene's Grid exists.
		for (int i = 0; i < 600 && (Find<Grid>() == null || !UI.CharacterSquashedGO.activeSelf); i++) {
			Host.Step();
		}
		RectTransform[] buttons = { UI.SettingsButton.GetComponent<RectTransform>(), UI.ShopButton.GetComponent<RectTransform>(), UI.PlayButton.GetComponent<RectTransform>() };
		// The anchored positions at the frame of landing are taken as each button's rest.
		Vector2[] rest = System.Array.ConvertAll(buttons, b => b.anchoredPosition);

		// 0.3 s after landing the shake is under way and every button is off its rest; a further
		// second lets each settle back exactly.
		Host.Run(0.3f);
		for (int i = 0; i < buttons.Length; i++) {
			Assert.NotEqual(rest[i], buttons[i].anchoredPosition);
		}
		Host.Run(1f);
		for (int i = 0; i < buttons.Length; i++) {
			Assert.Equal(rest[i], buttons[i].anchoredPosition);
		}
	}

	[Fact]
	public void PlayBeforeTheIntroEndsSkipsItToItsEnd() {
		// Only 1 s of play after a manual boot, so the intro is still running when Play is
		// clicked.
		GameSetup.Configure(DataPath, false);
		GameSetup.RegisterScenes();
		Host.Boot();
		Host.Run(1f);
		Assert.True(UI.BackgroundRT.localScale.x > 1.01f);
		Click("StartPlayButton");

		// The intro is at its end at once; the runner never reached the crash, so it is hidden.
		Assert.Equal(1f, UI.BackgroundRT.localScale.x, 3);
		Assert.False(UI.CharacterAnimator.gameObject.activeSelf);
		// Later, nothing of the intro plays on over world select.
		Host.Run(1.5f);
		Assert.Equal(UIStates.WorldSelect, UI.publicCurrentState);
		Assert.Equal(-960f, UI.BackgroundRT.anchoredPosition.y, 1);
		Assert.False(UI.TitleRT.gameObject.activeSelf);
		Assert.False(UI.CharacterSquashedGO.activeSelf);
	}

	[Fact]
	public void WorldSelectShowsSavedProgressAndTheStatsOfTheWorldOnScreen() {
		Boot();
		// Progress is written to the prefs before world select opens, so its buttons, key images
		// and labels are built from it without playing a level.
		Prefs.UnlockDependenciesForFinishedLevel(0, 0);
		Level(0, 0).key = LevelConsumable.Collected;
		Click("StartPlayButton");
		Host.Run(1f);

		Assert.True(Interactable("Forest_Level1"));
		Assert.True(Interactable("Forest_Level2"));
		Assert.False(Interactable("Forest_Level3"));
		Assert.False(Host.Click("Forest_Level3"));
		Assert.True(Get<Image>("Forest_Level1KeyCollected").enabled);
		Assert.False(Get<Image>("Forest_Level2KeyCollected").enabled);
		// A collected star's image has no material, and an uncollected one gets the UI's grayscale
		// material.
		Assert.Null(Get<Image>("Forest_Level1Star").material);
		Assert.Equal(UI.UIGrayscaleMaterial, Get<Image>("Forest_Level2Star").material);
		Assert.Equal("1/4", Label("WorldKeysLabel"));
		Assert.Equal("1/4", Label("WorldStarsLabel"));
		// Before any level is played the countdown reads 5;
		// PauseFreezesTheLevelSetsVolumesAndBackToMenuUnloadsIt sees 4 after one level start.
		Assert.Equal("AD COUNTDOWN: 5", Label("AdCountdownLabelWS"));
		Assert.False(UI.PrevWorldBtn.activeSelf);

		// A flick to the dungeon: its title comes down, its stats show, and it is remembered.
		Assert.True(Host.Drag("WorldScrollView", 0.2f));
		Host.Run(1f);
		// WorldIndex is static on PlayerPrefsHelper, so it is read from the class and not through
		// Prefs.
		Assert.Equal(1, PlayerPrefsHelper.WorldIndex);
		// The shown world's title sits at local y 0 and the other world's title is raised above
		// it.
		Assert.Equal(0f, GameObject.Find("DungeonTitle").transform.localPosition.y, 1);
		Assert.Equal(640f, GameObject.Find("ForestTitle").transform.localPosition.y, 1);
		Assert.Equal("0/4", Label("WorldKeysLabel"));
		Assert.Equal("0/4", Label("WorldStarsLabel"));

		// The arrow on to the secret world, which has neither keys nor stars, and back.
		Click("NextWorldButton");
		Host.Run(1f);
		// Index 2 is the third and last world, so its next arrow hides and its key label reads
		// 0/0.
		Assert.Equal(2, PlayerPrefsHelper.WorldIndex);
		Assert.Equal("0/0", Label("WorldKeysLabel"));
		Assert.False(UI.NextWorldBtn.activeSelf);
		Click("PrevWorldButton");
		Host.Run(1f);
		Click("PrevWorldButton");
		Host.Run(1f);
		// Two steps back reach the forest, where the previous arrow hides and the scroll rests at
		// its left end, normalised 0.
		Assert.Equal(0, PlayerPrefsHelper.WorldIndex);
		Assert.Equal("1/4", Label("WorldKeysLabel"));
		Assert.False(UI.PrevWorldBtn.activeSelf);
		Assert.Equal(0f, UI.WorldScrollRect.GetComponent<ScrollRect>().horizontalNormalizedPosition, 2);
	}

	[Fact]
	public void CharacterIsBoughtOnlyWithEnoughCoinsAndStaysChosenAfterARestart() {
		Boot();
		Click("StartPlayButton");
		Host.Run(1f);
		// Id 0 is the character the Character_Blob button chooses later; it shows no purchase
		// button.
		Assert.Equal(0, PlayerPrefsHelper.AvatarId);
		Assert.False(UI.PurchaseCharBtn.activeSelf);

		// The ninja costs 10: greyed with 9 coins.
		Prefs.TotalCurrency = 9;
		// One step on shows the ninja's buy button, but with 9 coins against a price of 10 the
		// click is refused and the chosen id stays 0.
		Click("NextCharacterButton");
		Assert.True(UI.PurchaseCharBtn.activeSelf);
		Assert.False(Host.Click("BuyCharacterButton"));
		Assert.Equal(0, PlayerPrefsHelper.AvatarId);

		// The coins are changed while the ninja is shown, and the carousel goes away and back,
		// with 1 s between, before Buy; the purchase then takes 10 of the 12 and leaves 2.
		Prefs.TotalCurrency = 12;
		Click("PrevCharacterButton");
		Host.Run(1f);
		Click("NextCharacterButton");
		Click("BuyCharacterButton");
		Assert.Equal(2, Prefs.TotalCurrency);
		Assert.Equal(1, PlayerPrefsHelper.AvatarId);
		Assert.False(UI.PurchaseCharBtn.activeSelf);
		Assert.True(Interactable("Character_Ninja"));
		Assert.Equal("2", Label("TotalCurrencyLabel"));
		// The knight (50) stays locked; browsing to it does not choose it.
		Host.Run(1f);
		Click("NextCharacterButton");
		// The buy button stays shown for the knight but greyed, and browsing to it leaves AvatarId
		// at the ninja's 1.
		Assert.False(Interactable("BuyCharacterButton"));
		Assert.Equal(1, PlayerPrefsHelper.AvatarId);

		// Restart quits, which writes the saves, then boots a new process over the same data
		// folder, so everything below is read back from it.
		Restart();
		Click("StartPlayButton");
		Host.Run(1f);
		Assert.Equal(1, PlayerPrefsHelper.AvatarId);
		// The character carousel opens on the saved choice, screen 1.
		Assert.Equal(1, UI.PlayerScrollRect.CurrentScreenIndex);
		Assert.True(Interactable("Character_Ninja"));
		Assert.False(Interactable("Character_Knight"));
		Assert.False(UI.PurchaseCharBtn.activeSelf);

		// A touch on a character chooses it; the chosen one is the one that plays.
		Click("Character_Blob");
		Assert.Equal(0, PlayerPrefsHelper.AvatarId);
		Click("Character_Ninja");
		Click("Forest_Level1");
		Host.Run(2f);
		// The name of the animator controller shows which character's animations the level's
		// avatar received.
		Assert.Equal("NinjaAvatar", Avatar.GetComponent<PlayerSpriteAnimationController>().animator.runtimeAnimatorController.name);
	}

	[Fact]
	public void LevelLoadsBehindTheSpikesAndWaitsAtItsStartForTheFirstTap() {
		Boot();
		Click("StartPlayButton");
		Host.Run(1f);
		Click("Forest_Level1");
		// Right after the click the transition mask is up and shows level number 1; 0.3 s in, no
		// avatar has spawned yet.
		Assert.True(UI.TransitionMask.activeSelf);
		Assert.Equal("1", UI.LevelText.text);
		Host.Run(0.3f);
		Assert.Null(Find<AvatarController>());

		// 2 s after the click the level scene has loaded and become the active scene, and the mask
		// is gone.
		Host.Run(1.7f);
		Assert.Equal("Forest1", Grid.Instance.LevelLoadingManager.CurrentlyLoadedLevel.SceneName);
		Assert.Equal("Forest1", SceneManager.GetActiveScene().name);
		Assert.False(UI.TransitionMask.activeSelf);
		Assert.Equal(UIStates.Play, UI.publicCurrentState);
		Assert.True(UI.PlayView.activeSelf);
		// A further second lets the avatar settle, Idle, on the level's start position.
		Host.Run(1f);
		Assert.Equal(AvatarStates.Idle, Avatar.publicCurrentState);
		Assert.Equal(LevelScenes.StartPosition, Avatar.transform.position);

		Host.Tap();
		Host.Run(0.3f);
		// 0.3 s after the tap the avatar is in the air and more than one unit right of its start.
		Assert.Equal(AvatarStates.Jumping, Avatar.publicCurrentState);
		Assert.True(Avatar.transform.position.x > LevelScenes.StartPosition.x + 1f);
	}

	[Fact]
	public void PauseFreezesTheLevelSetsVolumesAndBackToMenuUnloadsIt() {
		Boot();
		StartLevel("Forest_Level1");
		// A tap first, so the pause must freeze an avatar that is already moving and give its
		// state back on resume.
		Host.Tap();
		Host.Run(0.3f);
		Click("PauseButton");
		Assert.Equal(UIStates.Pause, UI.publicCurrentState);
		Assert.Equal(AvatarStates.Pause, Avatar.publicCurrentState);
		// A release build hides the debug finish button.
		Assert.False(UI.FinishLevelBtn.activeSelf);
		// The position is taken while paused and must stay the same across 0.5 s of play.
		Vector3 paused = Avatar.transform.position;
		Host.Run(0.5f);
		Assert.Equal(paused, Avatar.transform.position);

		// 0.5 with the linear volume curve is -40 dB, 0.25 -60 dB; both are saved.
		Assert.True(Host.Slide("PauseSoundScrollbar", 0.5f));
		Assert.True(Host.Slide("PauseMusicScrollbar", 0.25f));
		Assert.Equal(-40f, Mixer("SoundVolume"), 3);
		Assert.Equal(-60f, Mixer("MusicVolume"), 3);
		// The slider value itself, not the decibels, is what PlayerPrefs keeps under SoundIsOnKey.
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("SoundIsOnKey"));

		Click("ResumeButton");
		Assert.Equal(UIStates.Play, UI.publicCurrentState);
		// Resume gives back the state the avatar had before the pause, Jumping, not Idle.
		Assert.Equal(AvatarStates.Jumping, Avatar.publicCurrentState);
		Host.Run(0.2f);
		Assert.NotEqual(paused, Avatar.transform.position);

		Click("PauseButton");
		Click("PauseMenuButton");
		// 1.5 s lets the level scene unload. The time scale of 1 checks that leaving from the
		// pause does not carry a frozen clock into the menu.
		Host.Run(1.5f);
		Assert.Equal(UIStates.WorldSelect, UI.publicCurrentState);
		Assert.Null(Grid.Instance.LevelLoadingManager.CurrentlyLoadedLevel);
		Assert.Null(Find<AvatarController>());
		Assert.False(SceneManager.GetSceneByName("Forest1").isLoaded);
		Assert.Equal(1f, Time.timeScale);
		// The level started counts as a play towards the next ad.
		Assert.Equal("AD COUNTDOWN: 4", Label("AdCountdownLabelWS"));

		// The same level again loads as the first time, alone.
		Click("Forest_Level1");
		Host.Run(2f);
		Assert.Equal(UIStates.Play, UI.publicCurrentState);
		// Exactly one avatar shows the earlier one was not kept beside the new load.
		Assert.Single(Object.FindObjectsOfType<AvatarController>());
		Assert.Equal(AvatarStates.Idle, Avatar.publicCurrentState);
		Assert.Equal(LevelScenes.StartPosition, Avatar.transform.position);
	}

	[Fact]
	public void SettingsSaveVolumesAndResetProgressAndHideDebugButtonsInRelease() {
		Boot();
		Prefs.UnlockDependenciesForFinishedLevel(0, 0);
		Prefs.TotalCurrency = 30;
		// The ninja bought in this first session, before anything was saved.
		CharacterPersistenceHelper.instance.getCharacterWithId(1).CharacterInfoSerialisable.IsUnlocked = true;
		Click("StartPlayButton");
		Host.Run(1f);
		Click("WorldSelectSettingsButton");
		Assert.Equal(UIStates.Settings, UI.publicCurrentState);
		Assert.False(UI.DebugButtons.activeSelf);
		// On a fresh data folder the sound slider starts at full, 1.
		Assert.Equal(1f, UI.SettingsSoundSB.value);
		Assert.True(Host.Slide("SettingsSoundScrollbar", 0.5f));
		Assert.Equal(-40f, Mixer("SoundVolume"), 3);
		Assert.True(Host.Slide("SettingsMusicScrollbar", 0f));
		// With the same line as in the pause test, where 0.5 gives -40 dB and 0.25 gives -60, a
		// slider at 0 gives 80 × 0 - 80 = -80 dB.
		Assert.Equal(-80f, Mixer("MusicVolume"), 3);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("SoundIsOnKey"));
		Assert.Equal(0f, PlayerPrefs.GetFloat("MusicIsOnKey"));
		// Click asserts that an object named SettingsHighscoresButton exists and takes the click;
		// nothing else is checked here.
		Click("SettingsHighscoresButton");

		// Reset: back in world select the progress is gone.
		Click("ResetProgressButton");
		Click("SettingsBackButton");
		Assert.Equal(UIStates.WorldSelect, UI.publicCurrentState);
		// Reset clears the coins, the second forest level, the stars and the ninja unlock that was
		// set at the start.
		Assert.Equal("0", Label("TotalCurrencyLabel"));
		Assert.False(Interactable("Forest_Level2"));
		Assert.Equal("0/4", Label("WorldStarsLabel"));
		Assert.False(CharacterPersistenceHelper.instance.getCharacterWithId(1).CharacterInfoSerialisable.IsUnlocked);
	}

	[Fact]
	public void DebugButtonsGiveCoinsUnlockAllAndToggleTheFPSCounter() {
		// A development boot shows the debug buttons that a release boot hides.
		Boot(development: true);
		Click("StartPlayButton");
		Host.Run(1f);
		Click("WorldSelectSettingsButton");
		Assert.True(UI.DebugButtons.activeSelf);

		// One press of GetCoinButton on an empty purse gives 10 coins.
		Click("GetCoinButton");
		Assert.Equal(10, Prefs.TotalCurrency);
		Click("UnlockAllLevelsButton");
		Click("FPSButton");
		HUDFPS fps = Find<HUDFPS>();
		Assert.True(fps.enabled);
		// The counter's text shows after 0.6 s and reads 60 FPS at the frame rate the host runs.
		Host.Run(0.6f);
		Assert.True(fps.fpsText.enabled);
		Assert.Equal("60 FPS", fps.fpsText.text);
		// A second press turns the component and its text off again.
		Click("FPSButton");
		Assert.False(fps.enabled);
		Assert.False(fps.fpsText.enabled);

		Click("SettingsBackButton");
		Assert.Equal("10", Label("TotalCurrencyLabel"));
		// After unlock all, the last level of both the forest and the dungeon is open.
		Assert.True(Interactable("Forest_Level4"));
		Assert.True(Interactable("Dungeon_Level4"));
	}

	[Fact]
	public void ShopGrantsNothingUnpaidAndRefreshesWhenTheStorePays() {
		Boot();
		// With 7 coins, a bundle that paid would change the total in a way the shop label shows.
		Prefs.TotalCurrency = 7;
		Click("StartShopButton");
		Assert.Equal("7", Label("TotalCurrencyShop"));
		Assert.True(Interactable("UnlockAllButton"));
		Assert.False(UI.UnlockAll.activeSelf);

		// Without PayNextPurchase the store does not pay, so these clicks grant nothing: the coins
		// stay 7 and ads are not removed.
		Click("SmallBundleButton");
		Click("UnlockAllButton");
		Host.Run(0.5f);
		Assert.Equal(7, Prefs.TotalCurrency);
		Assert.False(Prefs.PurchasedRemoveAds);

		// PayNextPurchase is set before each purchase that is meant to go through.
		StandardPurchasingModule.PayNextPurchase = true;
		Click("MediumBundleButton");
		Host.Run(1.5f);
		// The medium bundle adds 150, so 7 + 150 = 157, on both the prefs and the shop label.
		Assert.Equal(157, Prefs.TotalCurrency);
		Assert.Equal("157", Label("TotalCurrencyShop"));

		StandardPurchasingModule.PayNextPurchase = true;
		Click("UnlockAllButton");
		Host.Run(0.5f);
		// The unlock-all purchase sets PurchasedRemoveAds, greys its own button and shows the
		// unlock-all view.
		Assert.True(Prefs.PurchasedRemoveAds);
		Assert.False(Interactable("UnlockAllButton"));
		Assert.True(UI.UnlockAll.activeSelf);
		Assert.False(UI.ShopGetEpicTextGO.activeSelf);

		// No ads: world select hides its countdown.
		Click("ShopBackButton");
		Click("StartPlayButton");
		Assert.False(UI.AdCountdownLabelWS.gameObject.activeSelf);

		// A restore after a reset of progress gives the unlock back (its button is never shown, so
		// its handler is called).
		Click("WorldSelectSettingsButton");
		Click("ResetProgressButton");
		// A reset of progress clears the remove-ads purchase as well, so the restore that follows
		// has something to give back.
		Assert.False(Prefs.PurchasedRemoveAds);
		UI.Settings_OnRestorePurchaseClick();
		Host.Run(0.2f);
		Assert.True(Prefs.PurchasedRemoveAds);
	}
}
