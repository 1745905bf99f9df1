/*
 * Builds the main scene's menu under the Grid canvas and hands every view, label, button and
 * scroll view to GameUIController's fields, wiring each control to one of its handlers. Build runs
 * the view builders in a fixed order; each view is a full-screen rect that starts hidden except
 * the start view. World select also fills the persistent holder's world list and the character
 * helper's character list. The three world panels and three characters sit one screen apart in
 * snapping scroll views, and the secret panel gets four level buttons per world plus a locked hole
 * for each world.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The menu UI of the main scene, under the Grid canvas: every view GameUIController drives, every
/// field of it set and every button, scrollbar and scroll view wired to its handler, as the inspector
/// holds them. The level buttons are wired by GameUIController itself from the saved progress.
/// </summary>
public static class MenuUI {

	/// <summary>
	/// Each world's level button text color, passed to its WorldInfo in buildWorldSelect.
	/// </summary>
	static readonly Color forestTextColor = new Color(0.55f, 0.85f, 0.35f, 1f);
	static readonly Color dungeonTextColor = new Color(0.7f, 0.5f, 0.9f, 1f);
	static readonly Color secretTextColor = Color.white;

	/// <summary>
	/// The views are added to the canvas in the order of these calls, and Unity UI draws later
	/// siblings over earlier ones, so the transition masks built last cover every other view.
	/// </summary>
	public static void Build(GameUIController ui, PersistentConfigurationHolder holder, CharacterPersistenceHelper characters, Transform canvas) {
		ui.UIGrayscaleMaterial = Art.Material("UIGrayscale", "UI/Grayscale");
		ui.DisabledLevelBtnTextColor = new Color(0.45f, 0.45f, 0.45f, 1f);
		ui.buttonLightYellowTextColor = new Color(0.96f, 0.86f, 0.38f, 1f);

		buildStart(ui, canvas);
		buildWorldSelect(ui, holder, characters, canvas);
		buildPlay(ui, canvas);
		buildRetry(ui, canvas);
		buildPause(ui, canvas);
		buildFinish(ui, canvas);
		buildSettings(ui, canvas);
		buildShop(ui, canvas);
		buildTransitions(ui, canvas);
	}

	/// <summary>
	/// A full-screen 1080 by 1920 rect. Every view starts inactive except the start view, which
	/// passes active true.
	/// </summary>
	static GameObject view(string name, Transform canvas, bool active = false) {
		GameObject go = Art.Rect(name, canvas, 0, 0, 1080, 1920).gameObject;
		go.SetActive(active);
		return go;
	}

	static void buildStart(GameUIController ui, Transform canvas) {
		GameObject start = view("StartView", canvas, true);
		ui.StartView = start;
		ui.BackgroundRT = Art.Image("Background", start.transform, 0, 0, 1080, 1920).rectTransform;
		ui.ArcadeRT = Art.Image("Arcade", start.transform, 0, -200, 900, 600).rectTransform;
		ui.ChainImage = Art.Image("Chain", start.transform, 0, 300, 40, 400);

		// The title falls onto the character at the end of the intro; the start buttons come and go
		// with it.
		ui.TitleRT = Art.Image("Title", start.transform, 0, 500, 900, 300).rectTransform;
		// Offsets are relative to the title at y 500, so the play button lands at 500 - 700 = -200
		// on the canvas and the settings and shop buttons at 500 - 1300 = -800.
		ui.PlayButton = Art.Button("StartPlayButton", ui.TitleRT, ui.Start_OnPlayClick, "PLAY", 0, -700);
		ui.SettingsButton = Art.Button("StartSettingsButton", ui.TitleRT, ui.Start_OnSettingsClick, null, -380, -1300);
		ui.ShopButton = Art.Button("StartShopButton", ui.TitleRT, ui.Start_OnShopClick, null, 380, -1300);

		Image character = Art.Image("MenuCharacter", start.transform, 0, -250, 200, 200);
		ui.CharacterRT = character.rectTransform;
		// The Animator is added before its controller is assigned; the placeholder controller is
		// named after the image.
		ui.CharacterAnimator = character.gameObject.AddComponent<Animator>();
		ui.CharacterAnimator.runtimeAnimatorController = Art.Controller("MenuCharacter");
		ui.CharacterSquashedGO = Art.Image("MenuCharacterSquashed", start.transform, 0, -300, 200, 80).gameObject;
	}

	static void buildWorldSelect(GameUIController ui, PersistentConfigurationHolder holder, CharacterPersistenceHelper characters, Transform canvas) {
		// The world titles wait above the screen (the controller moves them); they are outside the
		// world select view because they are gathered while that view is off.
		RectTransform titles = Art.Rect("WorldTitle", canvas, 0, 700, 900, 200);
		// The three title rects are children of WorldTitle with the default 100 by 100 size.
		ui.WorldTitle = titles.gameObject;
		Art.Rect("ForestTitle", titles);
		Art.Rect("DungeonTitle", titles);
		Art.Rect("SecretTitle", titles);

		GameObject worldSelect = view("WorldSelectView", canvas);
		ui.WorldSelectView = worldSelect;
		Transform t = worldSelect.transform;

		// A row of counters along the top of the view at y 880.
		ui.TotalCurrencyLabel = Art.Text("TotalCurrencyLabel", t, "0", -400, 880);
		ui.TotalShieldsLabel = Art.Text("TotalShieldsLabel", t, "0", -200, 880);
		ui.WorldStarsLabel = Art.Text("WorldStarsLabel", t, "0/0", 200, 880);
		ui.WorldKeysLabel = Art.Text("WorldKeysLabel", t, "0/0", 400, 880);
		ui.AdCountdownLabelWS = Art.Text("AdCountdownLabelWS", t, "", 0, 35);

		// Worlds: a scroll view with a panel of level buttons for each world and the secret panel.
		ui.WorldScrollRect = snapScrollView("World", t, 200, 900, ui.OnLeveSelectPanelDragEnded);
		// snapScrollView returns the snap helper, so the ScrollRect that owns the content rect is
		// fetched from the same object.
		ScrollRect worldScrollRect = ui.WorldScrollRect.GetComponent<ScrollRect>();

		// The content is 3240 wide with the panels at x -1080, 0 and 1080, one per snapped screen:
		// forest, dungeon, then secret.
		Transform forestPanel = levelPanel("ForestPanel", "Forest", worldScrollRect.content, -1080, GameSetup.ForestLevels.Length);
		Transform dungeonPanel = levelPanel("DungeonPanel", "Dungeon", worldScrollRect.content, 0, GameSetup.DungeonLevels.Length);
		Transform secretPanel = buildSecretPanel(worldScrollRect.content);

		// The lambdas pass the step, -1 for previous and 1 for next.
		ui.PrevWorldBtn = Art.Button("PrevWorldButton", t, () => ui.WorldSelect_OnWorldPrevNextClick(-1), "<", -480, 200).gameObject;
		ui.NextWorldBtn = Art.Button("NextWorldButton", t, () => ui.WorldSelect_OnWorldPrevNextClick(1), ">", 480, 200).gameObject;

		// Characters: a scroll view with a button for each character.
		ui.PlayerScrollRect = snapScrollView("Character", t, -500, 400, ui.OnPlayerSelectPanelDragEnded);
		ScrollRect playerScrollRect = ui.PlayerScrollRect.GetComponent<ScrollRect>();

		// Ids 0 to 2 follow the button order in the scroll view. Only the first is unlocked, and
		// its price is 0; the others cost 10 and 50.
		characters.Characters = new[] {
			character(ui, playerScrollRect.content, "Blob", 0, true, 0, -1080),
			character(ui, playerScrollRect.content, "Ninja", 1, false, 10, 0),
			character(ui, playerScrollRect.content, "Knight", 2, false, 50, 1080)
		};

		ui.PrevCharBtn = Art.Button("PrevCharacterButton", t, () => ui.WorldSelect_OnCharacterPrevNextClick(-1), "<", -480, -500).gameObject;
		ui.NextCharBtn = Art.Button("NextCharacterButton", t, () => ui.WorldSelect_OnCharacterPrevNextClick(1), ">", 480, -500).gameObject;
		ui.PurchaseCharBtn = Art.Button("BuyCharacterButton", t, ui.WorldSelect_OnPurchaseClick, "BUY", 0, -750).gameObject;

		// Art.Button returns the Button, and these fields take its RectTransform.
		ui.SettingsCompRT = Art.Button("WorldSelectSettingsButton", t, ui.WorldSelect_OnSettingsClick, null, -400, -850).GetComponent<RectTransform>();
		ui.ShopButtonRT = Art.Button("WorldSelectShopButton", t, ui.WorldSelect_OnShopClick, null, 400, -850).GetComponent<RectTransform>();

		// The third argument is impossibleUnlockIndex: 0 and 1 for the two worlds, -1 marks the
		// secret world in world().
		holder.GameWorlds = new List<WorldInfo> {
			world("Forest", GameSetup.ForestLevels, 0, forestPanel, forestTextColor),
			world("Dungeon", GameSetup.DungeonLevels, 1, dungeonPanel, dungeonTextColor),
			world("Secret", GameSetup.SecretLevels, -1, secretPanel, secretTextColor)
		};
	}

	/// <summary>
	/// A world panel: one button for each level, with the image slots the controller expects (key
	/// slot, collected key, star) and the level number.
	/// </summary>
	static Transform levelPanel(string name, string world, Transform content, float x, int levels) {
		// One screen wide (1080) and as tall as the scroll view (900).
		RectTransform panel = Art.Rect(name, content, x, 0, 1080, 900);
		for (int i = 0; i < levels; i++) {
			// Buttons are named World_LevelN and spaced 200 apart from x -300; four levels give
			// -300, -100, 100, 300.
			levelButton(world + "_Level" + (i + 1), panel, (i + 1).ToString(), -300 + 200 * i, 0);
		}
		return panel;
	}

	static Button levelButton(string name, Transform parent, string label, float x, float y) {
		Image image = Art.Image(name, parent, x, y, 160, 160);
		Button button = image.gameObject.AddComponent<Button>();
		// Key slot and collected key share one spot; the later sibling draws over the slot. The
		// star sits at the opposite corner.
		Art.Image(name + "KeySlot", image.transform, -50, -60, 40, 40);
		Art.Image(name + "KeyCollected", image.transform, -50, -60, 40, 40);
		Art.Image(name + "Star", image.transform, 50, -60, 40, 40);
		Art.Text(name + "Label", image.transform, label);
		return button;
	}

	/// <summary>
	/// The secret world's panel: its first child holds four level buttons for each world, its second
	/// a "hole" for each world with four star slots, shown until that world's secret levels unlock.
	/// </summary>
	static Transform buildSecretPanel(Transform content) {
		// x 1080 puts this panel on the third screen of the content.
		RectTransform panel = Art.Rect("SecretPanel", content, 1080, 0, 1080, 900);
		RectTransform levels = Art.Rect("SecretLevels", panel);
		for (int i = 0; i < GameSetup.SecretLevels.Length; i++) {
			// Eight buttons 120 apart from x -420, so i 0 is at -420 and i 7 at 420; buttons 1 to
			// 4 are the forest's and 5 to 8 the dungeon's, as GameSetup pairs them.
			levelButton("Secret_Level" + (i + 1), levels, (i + 1).ToString(), -420 + 120 * i, 200);
		}
		RectTransform holes = Art.Rect("SecretHoles", panel);
		string[] worlds = { "Forest", "Dungeon" };
		for (int w = 0; w < worlds.Length; w++) {
			// Forest's hole at x -250, dungeon's at 250, each 400 wide.
			Image hole = Art.Image(worlds[w] + "SecretHole", holes, -250 + 500 * w, -100, 400, 200);
			hole.gameObject.AddComponent<Button>();
			for (int k = 1; k <= 4; k++) {
				// k from 1 to 4 places the stars at x -75, 0, 75 and 150 within the hole.
				Art.Image(worlds[w] + "SecretHoleStar" + k, hole.transform, -150 + 75 * k, 0, 50, 50);
			}
		}
		return panel;
	}

	static CharacterInfo character(GameUIController ui, Transform content, string name, int id, bool unlocked, int price, float x) {
		// Every character button calls the same click handler, with x setting its screen in the
		// content.
		Button button = Art.Button("Character_" + name, content, ui.WorldSelect_OnPlayerClick, null, x, 0);
		CharacterInfo info = button.gameObject.AddComponent<CharacterInfo>();
		// The serialisable part carries the id, lock state and price given by buildWorldSelect.
		info.CharacterInfoSerialisable = new CharacterInfoSerialisable { Name = name, Id = id, IsUnlocked = unlocked, PurchacePrice = price };
		info.CharacterAvatarAnimation = Art.Controller(name + "Avatar");
		return info;
	}

	/// <summary>
	/// A scroll view of three screens that snaps to one and tells the listener which.
	/// </summary>
	static ScrollRectSnapHelper snapScrollView(string name, Transform parent, float y, float height, UnityAction<int> onDragEnded) {
		// The content is three screens wide (3 × 1080 = 3240), matching NumberOfScreens.
		RectTransform view = Art.Rect(name + "ScrollView", parent, 0, y, 1080, height);
		view.gameObject.AddComponent<ScrollRect>().content = Art.Rect(name + "Content", view, 0, 0, 3240, height);
		ScrollRectSnapHelper snap = view.gameObject.AddComponent<ScrollRectSnapHelper>();
		snap.NumberOfScreens = 3;
		// AddListener needs an event instance, so the event is created before the listener is
		// added.
		snap.OnDragEnded = new OnDragEnded();
		snap.OnDragEnded.AddListener(onDragEnded);
		return snap;
	}

	static WorldInfo world(string name, string[] scenes, int impossibleUnlockIndex, Transform panel, Color textColor) {
		// A negative unlock index marks the secret world, whose levels start unlocked with no star
		// or key to collect.
		bool secret = impossibleUnlockIndex < 0;
		LevelInfo[] levels = new LevelInfo[scenes.Length];
		// Every level's maxCoins is the one coin the level layout places.
		for (int i = 0; i < scenes.Length; i++) {
			LevelInfoSerialisable level = new LevelInfoSerialisable {
				SceneName = scenes[i],
				IsUnlocked = secret,
				impossibleUnlockIndex = impossibleUnlockIndex,
				star = secret ? LevelConsumable.Unavailable : LevelConsumable.Available,
				key = secret ? LevelConsumable.Unavailable : LevelConsumable.Available,
				maxCoins = LevelScenes.CoinsInLevel
			};
			// Each level opens the next; the forest's last one opens the dungeon and tells so.
			if (!secret && i + 1 < scenes.Length) {
				// For example, in the forest Forest2 (i 1) unlocks Forest3; the dungeon's last
				// level and every secret level fall through both branches and unlock nothing.
				level.UnlocksLevels = new[] { scenes[i + 1] };
			} else if (name == "Forest") {
				// Reached only for the forest's last level, Forest4, which opens Dungeon1.
				level.UnlocksLevels = new[] { GameSetup.DungeonLevels[0] };
				level.showUnlockMessage = true;
			}
			// Each LevelInfo wraps its serialisable record; the array keeps the scene order.
			levels[i] = new LevelInfo { LevelInfoSerialisable = level };
		}
		return new WorldInfo { WorldName = name, WorldLevels = levels, WorldPanel = panel, LevelButtonTextColor = textColor };
	}

	static void buildPlay(GameUIController ui, Transform canvas) {
		GameObject play = view("PlayView", canvas);
		ui.PlayView = play;
		Transform t = play.transform;
		// The touch button covers the screen under the others; a touch hides the shield buttons.
		ui.TouchDetechButton = Art.Button("TouchDetectButton", t, ui.Play_OnTouchDetectButtonDown);
		((RectTransform)ui.TouchDetechButton.transform).sizeDelta = new Vector2(1080, 1920);
		// The pause button sits in the top right corner at 440, 860.
		ui.PauseButton = Art.Button("PauseButton", t, ui.Play_OnPauseDown, "II", 440, 860);
		// The coin shield button and the free shield button share one spot at 0, -800.
		ui.ShieldButton = Art.Button("ShieldCoinButton", t, ui.Play_OnShidleCoinButtonDown, "SHIELD 1x", 0, -800);
		ui.ShieldButtonShields = Art.Button("FreeShieldButton", t, ui.Play_OnShidleShieldsButtonDown, null, 0, -800);
		// The free shields count is a child of its button, so it moves and shows with it.
		ui.FreeShieldLeftText = Art.Text("FreeShieldLeftText", ui.ShieldButtonShields.transform, "0");
	}

	static void buildRetry(GameUIController ui, Transform canvas) {
		GameObject retry = view("RetryView", canvas);
		ui.RetryView = retry;
		Transform t = retry.transform;
		// The currency text is centered on this image.
		Image currency = Art.Image("RetryCurrency", t, 0, 600, 300, 100);
		ui.TotalCurrencyText = Art.Text("TotalCurrencyText", currency.transform, "0");
		ui.AdCountdownLabelRetry = Art.Text("AdCountdownLabelRetry", t, "", 0, 450);
		ui.UseCoinButton = Art.Button("UseCoinButton", t, ui.Retry_OnUseCoinClick, "CONTINUE", 0, 200);
		ui.UseAdButton = Art.Button("UseAdButton", t, ui.Retry_OnUseAdClick, "GET", 0, 0);
		Art.Button("RetryButton", t, ui.Retry_OnRetryClick, "RETRY", 0, -200);
		Art.Button("RetryMenuButton", t, ui.Retry_OnBackToMenuClick, "MENU", 0, -400);
	}

	static void buildPause(GameUIController ui, Transform canvas) {
		GameObject pause = view("PauseView", canvas);
		ui.PauseView = pause;
		Transform t = pause.transform;
		Art.Button("ResumeButton", t, ui.Pause_OnResumeClick, "RESUME", 0, 300);
		Art.Button("PauseMenuButton", t, ui.Pause_OnBackToMenuClick, "MENU", 0, 100);
		Art.Button("PauseHighscoresButton", t, ui.Pause_OnHighscoresClick, null, 0, -100);
		// Only the finish button is kept in a field; the other pause buttons act through their
		// handlers alone.
		ui.FinishLevelBtn = Art.Button("FinishLevelButton", t, ui.Pause_OnFinishLevelClick, "FINISH", 0, -300).gameObject;
		// The handlers take no argument, so the lambdas drop the scrollbar value.
		ui.PauseSoundSB = Art.Scrollbar("PauseSoundScrollbar", t, value => ui.Pause_OnSoundVolumeChanged(), -500);
		ui.PauseMusicSB = Art.Scrollbar("PauseMusicScrollbar", t, value => ui.Pause_OnMusicVolumeChanged(), -600);
	}

	static void buildFinish(GameUIController ui, Transform canvas) {
		GameObject finish = view("FinishView", canvas);
		ui.FinishView = finish;
		Transform t = finish.transform;
		// The background bar is a child of the same size, so it stays aligned with the coin bar.
		ui.CoinBar = Art.Image("CoinBar", t, 0, 500, 600, 80).rectTransform;
		ui.CoinBarBG = Art.Image("CoinBarBG", ui.CoinBar, 0, 0, 600, 80);
		ui.MaxCoinsField = Art.Text("MaxCoinsField", t, "0", 350, 500);
		ui.FinishBonusField = Art.Text("FinishBonusField", t, "0", 0, 350);
		ui.CoinBonusField = Art.Text("CoinBonusField", t, "0", 0, 250);
		ui.CurrentScoreField = Art.Text("CurrentScoreField", t, "0", 0, 150);
		ui.BestScoreField = Art.Text("BestScoreField", t, "0", 0, 50);
		ui.TotalScoreField = Art.Text("TotalScoreField", t, "0", 0, -50);
		ui.AdCountdownLabelFinish = Art.Text("AdCountdownLabelFinish", t, "", 0, -150);
		// Sits to the right of the total score at y -50.
		ui.HighscoresBtn = Art.Button("HighscoresButton", t, ui.Finish_OnHighscoresClick, null, 300, -50);
		Art.Button("NextButton", t, ui.Finish_OnNextClick, "NEXT", 0, -400);
		Art.Button("FinishMenuButton", t, ui.Finish_OnMenuClick, "MENU", 0, -600);

		// Shown over world select once, when a level that unlocks the next world is finished.
		GameObject unlocked = view("UnlockedDungeonView", canvas);
		// A separate full-screen view, not a child of the finish view.
		ui.UnlockedDungeonView = unlocked;
		Art.Button("UnlockedDungeonOkButton", unlocked.transform, ui.Finish_UnlockedDungeonOkClick, "OK", 0, -300);
	}

	static void buildSettings(GameUIController ui, Transform canvas) {
		GameObject settings = view("SettingsView", canvas);
		// The Image gives the settings view a full-screen background; the shop view gets one too.
		settings.AddComponent<Image>();
		ui.SettingsWiew = settings;
		Transform t = settings.transform;
		// As in the pause view, the value from the scrollbar is dropped.
		ui.SettingsSoundSB = Art.Scrollbar("SettingsSoundScrollbar", t, value => ui.Settings_OnSoundVolumeChanged(), 400);
		ui.SettingsMusicSB = Art.Scrollbar("SettingsMusicScrollbar", t, value => ui.Settings_OnMusicVolumeChanged(), 300);
		Art.Button("ResetProgressButton", t, ui.Settings_OnResetProgressClick, "RESET", 0, 100);
		Art.Button("SettingsHighscoresButton", t, ui.Settings_OnHighscoresClick, null, 0, -50);
		ui.RestorePurchaseButton = Art.Button("RestorePurchaseButton", t, ui.Settings_OnRestorePurchaseClick, "RESTORE", 0, -200).gameObject;
		Art.Button("SettingsBackButton", t, ui.Settings_OnBackClick, "BACK", 0, -800);

		// Shown in development builds only.
		RectTransform debug = Art.Rect("DebugButtons", t, 0, -450, 1080, 200);
		// The three debug buttons share this parent, so one object turns them all on or off.
		ui.DebugButtons = debug.gameObject;
		Art.Button("GetCoinButton", debug, ui.Settings_OnGetCoinClick, "+10", -350, 0);
		Art.Button("UnlockAllLevelsButton", debug, ui.Settings_OnUnlockAllLevelsClick, "UNLOCK", 0, 0);
		Art.Button("FPSButton", debug, ui.Settings_OnFPSClick, "FPS", 350, 0);
	}

	static void buildShop(GameUIController ui, Transform canvas) {
		GameObject shop = view("ShopView", canvas);
		shop.AddComponent<Image>();
		ui.ShopView = shop;
		Transform t = shop.transform;
		Image currency = Art.Image("ShopCurrency", t, 0, 800, 300, 100);
		ui.TotalCurrencyShop = Art.Text("TotalCurrencyShop", currency.transform, "0");
		Art.Button("SmallBundleButton", t, ui.Shop_OnSmallBundleClick, "50", 0, 500);
		Art.Button("MediumBundleButton", t, ui.Shop_OnMediumBundleClick, "150", 0, 300);
		Art.Button("LargeBundleButton", t, ui.Shop_OnLargeBundleClick, "500", 0, 100);
		ui.ShopUnlockAllBtn = Art.Button("UnlockAllButton", t, ui.Shop_OnEpicClick, "EPIC", 0, -200);
		// The purchased mark sits where the epic button is, at 0, -200.
		ui.UnlockAll = Art.Image("UnlockAllPurchased", t, 0, -200, 300, 120).gameObject;
		ui.ShopGetEpicTextGO = Art.Text("ShopGetEpicText", t, "GET EPIC", 0, -320).gameObject;
		ui.ShopUnlocksAllTextGO = Art.Text("ShopUnlocksAllText", t, "UNLOCKS ALL, NO ADS", 0, -400).gameObject;
		Art.Button("ShopBackButton", t, ui.Shop_OnBackClick, "BACK", 0, -800);
	}

	static void buildTransitions(GameUIController ui, Transform canvas) {
		// Built like every view: full-screen and inactive.
		ui.PreloaderView = view("PreloaderView", canvas);

		GameObject mask = view("TransitionMask", canvas);
		ui.TransitionMask = mask;
		// Four spikes 270 wide at x -405, -135, 135 and 405 together span -540 to 540, the full
		// 1080 width. At y 1920 they start one screen height above the center, as does the level
		// text.
		ui.LoadLevelTransitionSpikes = new RectTransform[4];
		for (int i = 0; i < 4; i++) {
			ui.LoadLevelTransitionSpikes[i] = Art.Image("LoadSpike" + (i + 1), mask.transform, -405 + 270 * i, 1920, 270, 300).rectTransform;
		}
		ui.LevelText = Art.Text("LevelText", mask.transform, "", 0, 1920);

		GameObject death = view("DeathMask", canvas);
		ui.DeathMask = death;
		// The death spikes use the same four columns but start at y 0, on the screen.
		ui.DeathTransitionSpikes = new RectTransform[4];
		for (int i = 0; i < 4; i++) {
			ui.DeathTransitionSpikes[i] = Art.Image("DeathSpike" + (i + 1), death.transform, -405 + 270 * i, 0, 270, 300).rectTransform;
		}
	}
}
