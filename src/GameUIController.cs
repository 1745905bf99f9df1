/*
 * Runs the game's menus and in-level HUD as one state machine over UIStates: Start, WorldSelect,
 * Play, Pause, Retry, Finish, Settings and Shop. Each state's Enter hook shows its view and fills
 * it from saved progress and config, and its Exit hook hides it again. Button handlers change
 * state or call the level loader, avatar, sound, ad, analytics and store services taken from Grid.
 * Level loads and returns to the menu are hidden behind a spike transition: upDownSpikesIn covers
 * the screen and runs a callback once covered, and upDownSpikesOut uncovers it. Death and restart
 * use a separate spike burst. Coins gathered since the level started are counted so the Finish
 * screen can score the run.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Prime31.StateKitLite;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Hooks named after a UIStates value with _Enter, _Tick and _Exit suffixes are run by the
/// StateKitLite base when that state is entered, updated each frame or left. Assigning currentState
/// is what triggers a transition, and previousState then holds the state that was left, which
/// Settings and Shop use to return.
/// </summary>
public class GameUIController : StateKitLite<UIStates>
{
	private PlayerPrefsHelper playerPrefsHelper;
	private LevelLoadingManager levelLoadingManager;
	private AdController adCondtoller;
	private AnalyticsController analyticsController;

	[Header("Start")]
	public GameObject StartView;
	public GameObject CharacterSquashedGO;
	public RectTransform TitleRT;
	public RectTransform ArcadeRT;
	public RectTransform BackgroundRT;
	public RectTransform CharacterRT;
	public Animator CharacterAnimator;
	public Button SettingsButton;
	public Button ShopButton;
	public Button PlayButton;
	public Image ChainImage;
	
	/// <summary>
	/// Layout positions captured in initStartView before any tween moves these elements, so the
	/// intro and the world-select animation can tween back to or relative to them.
	/// </summary>
	float initialBGY;
	float initialTitleY;
	float initialArcadeY;
	float screenHeight;
	float screenWidth;
	Vector2 initialCharacterPos;
	/// <summary>
	/// Holds the intro timeline and later the start-to-world-select timeline. Start_Exit checks it
	/// to skip an intro that is still running.
	/// </summary>
	Sequence startAnimationSequence;
	
	[Header("World Select")]
	public GameObject WorldTitle;
	public Text TotalCurrencyLabel;
	public Text TotalShieldsLabel;
	public Text WorldStarsLabel;
	public Text WorldKeysLabel;
	public Text AdCountdownLabelWS;
	public GameObject WorldSelectView;
	public GameObject PrevWorldBtn;
	public GameObject NextWorldBtn;
	public GameObject PrevCharBtn;
	public GameObject NextCharBtn;
	public GameObject PurchaseCharBtn;
	public ScrollRectSnapHelper WorldScrollRect;
	public ScrollRectSnapHelper PlayerScrollRect;
	public RectTransform SettingsCompRT;
	public RectTransform ShopButtonRT;
	public Color DisabledLevelBtnTextColor;
	public Color buttonLightYellowTextColor;

	/// <summary>
	/// Indices of the level actually being played. They are set on level click and advanced by
	/// loadNextLevelOrGoToNextWorld, and Finish_Enter reads them.
	/// </summary>
	private int currentWorldIndex;
	private int currentLevelIndex;
	/// <summary>
	/// World panel currently shown in the world scroller. It can differ from currentWorldIndex and
	/// drives the key and star totals in updateStats.
	/// </summary>
	private int currentWorldPanelIndex;
	private CharacterInfo currentlySelectedCharacter;

	private Transform worldButtonsHolder;
	private RectTransform[] titleImageRectTransforms;
	private RectTransform currentTitleRectTransform;
	private RectTransform shopBtnRT;
	private RectTransform worldScrollRT;
	private RectTransform playerScrollRT;
	private Sequence titleSequence;

	/// <summary>
	/// Distance each world title image is parked above its slot. updateWoldSelectTitle slides the
	/// chosen one down to 0 and the previous one back up by this amount.
	/// </summary>
	private float worldTitleYOffset;
	private float settingsCompYInitialY;
	private float shopBtnInitialY;
	private float worldScrollRTInitialX;
	private float playerScrollRTInitialX;
	/// <summary>
	/// Set by the first playStartToWorldSelectAnimation and not cleared by any code shown, so later
	/// entries into WorldSelect skip the slide-in.
	/// </summary>
	private bool backgroundIsInWorldSelectPosition;
	private PersistentConfigurationHolder persistentConfigHolder;
	

	[Header("Play")]
	public GameObject PlayView;
	public Button PauseButton;
	public Button ShieldButton;
	public Button ShieldButtonShields;
	public Button TouchDetechButton;
	public Text FreeShieldLeftText;

	private Scene currentLevel;

	[Header("Retry")]
	public GameObject RetryView;
	public Button UseCoinButton;
	public Button UseAdButton;
	public Text TotalCurrencyText;
	public Text AdCountdownLabelRetry;
	/// <summary>
	/// Retry_OnUseCoinClick sets these, and Retry_Tick switches to Play once Time.time passes the
	/// stamp, which is 0.2 s later.
	/// </summary>
	bool shouldSwitchToPlay;
	float switchToPlayTimeStamp;

	[Header("Pause")]
	public GameObject PauseView;
	public GameObject FinishLevelBtn;
	public Scrollbar PauseSoundSB;
	public Scrollbar PauseMusicSB;

	[Header("Finish")]
	public GameObject FinishView;
	public GameObject UnlockedDungeonView;
	public RectTransform CoinBar;
	public Image CoinBarBG;
	public Text MaxCoinsField;
	public Text CurrentScoreField;
	public Text BestScoreField;
	public Text TotalScoreField;
	public Text AdCountdownLabelFinish;
	public Text FinishBonusField;
	public Text CoinBonusField;
	public Button HighscoresBtn;


	private Vector3 initialCoinBarScale;
	int currentScore;
	Color initialTextColor;
	Color coinBarColor;
	RectTransform highscoresBtnRectTransform;

	[Header("Settings")]
	public GameObject SettingsWiew;
	public Scrollbar SettingsSoundSB;
	public Scrollbar SettingsMusicSB;
	public GameObject DebugButtons;
	public GameObject RestorePurchaseButton;
	SoundController cachedSoundController;

	[Header("Shop")]
	public GameObject ShopView;
	public GameObject UnlockAll;
	public GameObject ShopGetEpicTextGO;
	public GameObject ShopUnlocksAllTextGO;
	public Button ShopUnlockAllBtn;
	public Text TotalCurrencyShop;
	IAPController iAPController;

	[Header("Preloader")]
	public GameObject PreloaderView;

	[Header("Utils")]
	public Material UIGrayscaleMaterial;
	/// <summary>
	/// Coins picked up since the last level start. IncreaseCurrency adds to it, level loads reset
	/// it, and Finish_Enter turns it into score and the coin bar fill.
	/// </summary>
	private int coinsCollectedSinceLevelStart;


	[Header("Transitions")]
	public Text LevelText;
	public RectTransform[] LoadLevelTransitionSpikes;
	public RectTransform[] DeathTransitionSpikes;
	public GameObject TransitionMask;
	public GameObject DeathMask;
	/// <summary>
	/// transitionAS is the level-load cover and uncover timeline and deathAS the death burst. Both
	/// are rebuilt on every use.
	/// </summary>
	Sequence transitionAS;
	Sequence deathAS;

	private RectTransform levelTextRT;
	/// <summary>
	/// Set when upDownSpikesIn brings the level label in, so the next upDownSpikesOut also slides
	/// the label off and then clears the flag.
	/// </summary>
	bool takeTextOut;

	/// <summary>
	/// Registering in Awake puts this controller on Grid before any Start method runs, so other
	/// components can reach it from their own Start.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake();
		Grid.Instance.RegisterUIController(this);
	}

	/// <summary>
	/// The order matters. initSettings caches the sound controller that playIntroAnimation and
	/// Start_Exit use, and initWorldSelectView fetches the config holder that level clicks read.
	/// The initial state is set last, after every view is ready.
	/// </summary>
	void Start ()
	{
		GetComponent<CharacterPersistenceHelper>().Init();
		playerPrefsHelper = GetComponent<PlayerPrefsHelper>();
		levelLoadingManager = Grid.Instance.LevelLoadingManager;
		adCondtoller = Grid.Instance.AdController;
		analyticsController = Grid.Instance.AnalyticsController;


		initTransitions ();
		initStartView ();
		initWorldSelectView ();
		initFinishView ();
		initSettings ();
		initShop ();

		playIntroAnimation ();

		// Assigning initialState starts the machine in Start, which runs Start_Enter.
		initialState = UIStates.Start;
	}

	/// <summary>
	/// Re-enables the start art that WorldSelect_Exit or Start_Exit may have switched off. The
	/// title is hidden as well by the world-select animation.
	/// </summary>
	void Start_Enter ()
	{
		TitleRT.gameObject.SetActive(true);
		BackgroundRT.gameObject.SetActive(true);
		ArcadeRT.gameObject.SetActive(true);
		ChainImage.gameObject.SetActive(true);
	
	}

	void Start_Tick ()
	{

	}

	/// <summary>
	/// Leaving mid-intro jumps the timeline to its end state and hides the running character so
	/// nothing keeps animating behind the next view.
	/// </summary>
	void Start_Exit ()
	{
		if (!startAnimationSequence.IsComplete ()) {
			startAnimationSequence.Complete ();
			CharacterAnimator.gameObject.SetActive (false);
		}
		
		// currentState here is the state being entered. Settings and Shop are overlays, so the
		// backdrop stays visible for them and is torn down for every other target.
		if (currentState != UIStates.Settings && currentState != UIStates.Shop) {
			BackgroundRT.gameObject.SetActive(false);
			ArcadeRT.gameObject.SetActive(false);
			cachedSoundController.IntroRunStop ();
			ChainImage.gameObject.SetActive(false);
			CharacterSquashedGO.SetActive (false);
		}
	}

	public void Start_OnPlayClick() {
		currentState = UIStates.WorldSelect;
	}

	public void Start_OnSettingsClick() {
		currentState = UIStates.Settings;
	}

	public void Start_OnShopClick() {
		currentState = UIStates.Shop;
	}

	/// <summary>
	/// The chain image and squashed character stay hidden until the title lands in shakeFromStart.
	/// </summary>
	void initStartView ()
	{
		ChainImage.enabled = false;
		CharacterSquashedGO.SetActive (false);
		initialBGY = BackgroundRT.anchoredPosition.y;
		initialArcadeY = ArcadeRT.anchoredPosition.y;
		initialTitleY = TitleRT.anchoredPosition.y;
		initialCharacterPos = CharacterRT.anchoredPosition;
	}

	/// <summary>
	/// Builds a timeline of about 2.5 s. From 0 to 1.3 s the background and arcade rise from below
	/// and shrink from 1.2 to 1.0 scale. From 1.3 s the character runs in for 1.2 s. At 1.5 s the
	/// run sound starts, and at 2.3 s it stops with a crash while the title drops in for 0.2 s and
	/// then calls shakeFromStart.
	/// </summary>
	void playIntroAnimation ()
	{
		RectTransform canvasRT = GetComponent<RectTransform>();
		screenHeight = canvasRT.rect.height;
		screenWidth = canvasRT.rect.width;

		cachedSoundController.Init ();

		float duration = 1.3f;

		startAnimationSequence = DOTween.Sequence ();
		
		// The start offset is half the canvas height. For example, with a 1920-high canvas the
		// background begins 960 units below its resting Y.
		BackgroundRT.anchoredPosition = new Vector2 (0, initialBGY - screenHeight * 0.5f);
		BackgroundRT.localScale = new Vector2 (1.2f, 1.2f);
		startAnimationSequence.Append (BackgroundRT.DOBlendableScaleBy (new Vector3 (-0.2f, -0.2f), duration).SetEase (Ease.InOutQuad));
		startAnimationSequence.Join (BackgroundRT.DOAnchorPosY (initialBGY, duration).SetEase (Ease.InOutQuad));
		
		ArcadeRT.anchoredPosition = new Vector2 (0, initialArcadeY - screenHeight * 0.47f);
		ArcadeRT.localScale = new Vector2 (1.2f, 1.2f);
		startAnimationSequence.Join (ArcadeRT.DOAnchorPosY (initialArcadeY, duration).SetEase (Ease.InOutQuad));
		startAnimationSequence.Join (ArcadeRT.DOBlendableScaleBy (new Vector3 (-0.2f, -0.2f), duration).SetEase (Ease.InOutQuad));
		
		// The character begins 0.8 of the canvas width to the left. With a width of 1080 that is
		// 864 units, and it runs back to its saved X.
		CharacterRT.anchoredPosition = initialCharacterPos - new Vector2 (screenWidth * 0.8f, 0);
		CharacterAnimator.Play ("MenuRun");
		startAnimationSequence.Insert (duration, CharacterRT.DOAnchorPosX (initialCharacterPos.x, 1.2f).SetEase (Ease.Linear));

		TweenCallback turnOffRunAnimationSound = () => {
			cachedSoundController.IntroRunStop ();
			cachedSoundController.IntroCrash ();
		};
		// Sound callbacks sit on the same timeline, so completing the sequence early in Start_Exit
		// also runs any that had not yet fired.
		startAnimationSequence.InsertCallback (duration + 0.2f, cachedSoundController.IntroRunStart);
		startAnimationSequence.InsertCallback (duration + 1f, turnOffRunAnimationSound);

		// Places the title one full canvas height above its resting Y so it falls from off-screen.
		TitleRT.localPosition = new Vector2 (0, initialTitleY + screenHeight);
		startAnimationSequence.Insert (duration + 1f, TitleRT.DOAnchorPosY (initialTitleY, 0.2f).SetEase (Ease.OutFlash).OnComplete (shakeFromStart));
	}

	/// <summary>
	/// Fired when the title lands. It swaps the running character for the squashed one, shows the
	/// chain, and shakes the art and the three buttons to sell the impact.
	/// </summary>
	void shakeFromStart ()
	{
		ChainImage.enabled = true;
		CharacterSquashedGO.SetActive (true);
		CharacterAnimator.gameObject.SetActive (false);
		ArcadeRT.DOShakePosition (0.5f, 30, 50, 90, false, true);
		BackgroundRT.DOShakePosition (0.5f, 30, 50, 90, false, true);


		TitleRT.DOShakePosition (0.5f, 30, 50, 90, false, true);
		SettingsButton.GetComponent<RectTransform> ().DOShakePosition (1f, 10, 10, 90, false, true);
		ShopButton.GetComponent<RectTransform> ().DOShakePosition (1f, 10, 10, 90, false, true);
		PlayButton.GetComponent<RectTransform> ().DOShakePosition (1f, 10, 10, 90, false, true);
	}

	/// <summary>
	/// Restores the saved avatar and world. updatePurchaseButtonForIndex runs first so
	/// currentlySelectedCharacter is set before the scroller moves to that screen.
	/// </summary>
	void WorldSelect_Enter ()
	{
		BackgroundRT.gameObject.SetActive(true);
		ArcadeRT.gameObject.SetActive(true);

		WorldSelectView.SetActive(true);
		updateWorldSelectView ();
		updateRetryCoinDisplay ();
		updateAdCountdownLabels ();
		updateStats ();

		int avatarIndex = CharacterPersistenceHelper.instance.getScreenIndexForId (PlayerPrefsHelper.AvatarId);
		updatePurchaseButtonForIndex (avatarIndex);
		PlayerScrollRect.GoToScreen(avatarIndex, true);	

		// OnLeveSelectPanelDragEnded is called directly so the arrows, title image, saved index
		// and stats match the restored world.
		WorldScrollRect.GoToScreen(PlayerPrefsHelper.WorldIndex, true);
		OnLeveSelectPanelDragEnded(PlayerPrefsHelper.WorldIndex);

		// The slide-in animation only plays the first time; afterwards the backdrop is already in
		// its world-select pose.
		if (!backgroundIsInWorldSelectPosition) {
			playStartToWorldSelectAnimation ();
		}
	}

	void WorldSelect_Tick ()
	{

	}

	/// <summary>
	/// As in Start_Exit, currentState is the destination, so the backdrop survives a switch to the
	/// Settings or Shop overlays.
	/// </summary>
	void WorldSelect_Exit ()
	{
		WorldSelectView.SetActive(false);
		if (currentState != UIStates.Settings && currentState != UIStates.Shop) {
			BackgroundRT.gameObject.SetActive(false);
			ArcadeRT.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Computes the title offset and parks every world title image above its slot, ready for
	/// updateWoldSelectTitle to bring one down.
	/// </summary>
	void initWorldSelectView ()
	{
		WorldSelectView.SetActive(false);

		persistentConfigHolder = GetComponent<PersistentConfigurationHolder>();
		// Integer division on the display height, then stored as a float. For example, 1920 / 3
		// gives 640.
		worldTitleYOffset = Screen.currentResolution.height / 3;
		settingsCompYInitialY = SettingsCompRT.anchoredPosition.y;
		shopBtnInitialY = ShopButtonRT.anchoredPosition.y;

		worldScrollRT = WorldScrollRect.gameObject.GetComponent<RectTransform>();
		playerScrollRT = PlayerScrollRect.gameObject.GetComponent<RectTransform>();

		// GetComponentsInChildren includes WorldTitle's own RectTransform at index 0. The loop
		// starts at 1 so only the child title images move, and updateWoldSelectTitle uses
		// screenIndex + 1 for the same reason.
		titleImageRectTransforms = WorldTitle.GetComponentsInChildren<RectTransform>();
		for (int index = 1; index < titleImageRectTransforms.Length; index++) {
			titleImageRectTransforms[index].localPosition = new Vector2 (titleImageRectTransforms[index].localPosition.x, titleImageRectTransforms[index].localPosition.y + worldTitleYOffset);
		}
	}

	/// <summary>
	/// Called when the world scroller settles. The previous arrow is hidden on the first screen and
	/// the next arrow on the last. The index is then persisted and the key and star totals are
	/// recounted for that world.
	/// </summary>
	public void OnLeveSelectPanelDragEnded (int screenIndex)
	{
		if (screenIndex == 0) {
			PrevWorldBtn.SetActive(false);
			NextWorldBtn.SetActive(true);
		} else if (screenIndex == WorldScrollRect.NumberOfScreens - 1) {
			PrevWorldBtn.SetActive(true);
			NextWorldBtn.SetActive(false);
		} else {
			PrevWorldBtn.SetActive(true);
			NextWorldBtn.SetActive(true);
		}

		updateWoldSelectTitle (screenIndex);
		PlayerPrefsHelper.SetWorldIndex (screenIndex);
		currentWorldPanelIndex = screenIndex;
		updateStats ();
	}

	/// <summary>
	/// Any running title swap is finished first so the outgoing image reaches its parked spot
	/// before a new swap starts.
	/// </summary>
	void updateWoldSelectTitle (int screenIndex)
	{
		if (titleSequence != null && !titleSequence.IsComplete ()) {
			titleSequence.Complete();
		}

		titleSequence = DOTween.Sequence ();
		// The +1 skips the parent transform at index 0. For example, world screen 2 animates
		// titleImageRectTransforms[3].
		titleSequence.Append (titleImageRectTransforms[screenIndex + 1].DOLocalMoveY (0, 0.5f).SetEase (Ease.OutQuad));
		if (currentTitleRectTransform != null) {
			titleSequence.Join (currentTitleRectTransform.DOLocalMoveY (worldTitleYOffset, 0.5f).SetEase (Ease.OutQuad));
		}
		currentTitleRectTransform = titleImageRectTransforms[screenIndex + 1];
	}
	
	/// <summary>
	/// Same arrow rule as the world scroller. The purchase button and selected character then
	/// follow the character shown.
	/// </summary>
	public void OnPlayerSelectPanelDragEnded (int screenIndex)
	{
		if (screenIndex == 0) {
			PrevCharBtn.SetActive(false);
			NextCharBtn.SetActive(true);
		} else if (screenIndex == PlayerScrollRect.NumberOfScreens - 1) {
			PrevCharBtn.SetActive(true);
			NextCharBtn.SetActive(false);
		} else {
			PrevCharBtn.SetActive(true);
			NextCharBtn.SetActive(true);
		}

		updatePurchaseButtonForIndex (screenIndex);
	}

	public void WorldSelect_OnWorldPrevNextClick (int direction)
	{
		WorldScrollRect.ChangeScreen(direction);
	}

	public void WorldSelect_OnCharacterPrevNextClick (int direction)
	{
		PlayerScrollRect.ChangeScreen(direction);
	}

	/// <summary>
	/// Records the level being played, tells the sound controller, and covers the screen. The level
	/// loads only once the spikes are in place, and the coin counter starts again from 0.
	/// </summary>
	public void WorldSelect_OnLevelClick (int worldIndex, int levelIndex)
	{
		currentWorldIndex = worldIndex;
		currentLevelIndex = levelIndex;

		cachedSoundController.SetCurrentWorldIndex (worldIndex);
		cachedSoundController.SetCurrentLevelIndex (currentLevelIndex);

		TweenCallback callback = () => {
			levelLoadingManager.LoadLevel(playerPrefsHelper.PersistentConfiguration.GameWorlds[worldIndex].WorldLevels[levelIndex]);

		};
		// The label is 1-based. For example, levelIndex 0 shows "1", in the world's level-button
		// text color.
		string levelText = (levelIndex + 1).ToString ();
		upDownSpikesIn(callback, 0, levelText, persistentConfigHolder.GameWorlds[worldIndex].LevelButtonTextColor);
		resetCoinCounter ();
	}

	/// <summary>
	/// Uses the EventSystem's selected object, so it relies on the clicked button being the
	/// currently selected one. An object without CharacterInfo is ignored.
	/// </summary>
	public void WorldSelect_OnPlayerClick ()
	{
		CharacterInfo charInfo = EventSystem.current.currentSelectedGameObject.GetComponent<CharacterInfo> ();
		if (charInfo) {
			PlayerPrefsHelper.SetAvatarId (charInfo.CharacterInfoSerialisable.Id);
		}
	}

	/// <summary>
	/// The price is taken and the character unlocked only if the coins cover it. The stats and
	/// world view are then refreshed so the character button loses its grayscale.
	/// </summary>
	public void WorldSelect_OnPurchaseClick ()
	{
		if (playerPrefsHelper.TotalCurrency >= currentlySelectedCharacter.CharacterInfoSerialisable.PurchacePrice) {
			playerPrefsHelper.TotalCurrency -= currentlySelectedCharacter.CharacterInfoSerialisable.PurchacePrice;
			PlayerPrefsHelper.SetAvatarId (currentlySelectedCharacter.CharacterInfoSerialisable.Id);
			currentlySelectedCharacter.CharacterInfoSerialisable.IsUnlocked = true;
			PurchaseCharBtn.SetActive (false);
			updateStats ();
			updateWorldSelectView ();
		}
	}

	public void WorldSelect_OnSettingsClick ()
	{
		currentState = UIStates.Settings;
	}

	public void WorldSelect_OnShopClick ()
	{
		currentState = UIStates.Shop;
	}

	/// <summary>
	/// Moves the backdrop down, slides the settings and shop controls up, and brings both scrollers
	/// in from the right. The title is sent off to the left unless it is still above its resting
	/// spot.
	/// </summary>
	void playStartToWorldSelectAnimation ()
	{
		backgroundIsInWorldSelectPosition = true;
		float duration = 0.6f;
		
		startAnimationSequence = DOTween.Sequence ();
		startAnimationSequence.Join (BackgroundRT.DOAnchorPosY (initialBGY - screenHeight * 0.5f, duration).SetEase (Ease.OutQuad));
		startAnimationSequence.Join (ArcadeRT.DOAnchorPosY (-221, duration).SetEase (Ease.InOutQuad));

		if (AdCountdownLabelWS.gameObject.activeSelf) {
			RectTransform adRT = AdCountdownLabelWS.rectTransform;
			adRT.anchoredPosition = new Vector2 (adRT.anchoredPosition.x, -screenHeight * 0.5f);
			startAnimationSequence.Join (AdCountdownLabelWS.rectTransform.DOAnchorPosY (35, duration).SetEase (Ease.InOutQuad));
		}

		// A title more than 20 units above rest has not finished dropping in from the intro, so it
		// is hidden outright instead of tweened.
		if (TitleRT.anchoredPosition.y > initialTitleY + 20f) {
			TitleRT.gameObject.SetActive (false);
		} else {
			startAnimationSequence.Join (TitleRT.DOAnchorPosY (initialTitleY - screenHeight * 0.39f, duration).SetEase (Ease.InOutQuad));
			startAnimationSequence.Join (TitleRT.DOAnchorPosX (-screenWidth, duration).SetEase (Ease.InBack).OnComplete (() => {TitleRT.gameObject.SetActive (false);}));
		}

		SettingsCompRT.anchoredPosition = new Vector2 (SettingsCompRT.anchoredPosition.x, settingsCompYInitialY - screenHeight * 0.3f);
		startAnimationSequence.Append (SettingsCompRT.DOAnchorPosY (settingsCompYInitialY, 0.3f).SetEase (Ease.OutQuad));
		
		ShopButtonRT.anchoredPosition = new Vector2 (ShopButtonRT.anchoredPosition.x, shopBtnInitialY - screenHeight * 0.3f);
		startAnimationSequence.Join (ShopButtonRT.DOAnchorPosY (shopBtnInitialY, 0.3f).SetEase (Ease.OutQuad));

		// Each scroller starts one screen width per index to the right, plus one. For example,
		// with world index 2 and width 1080 it starts 3240 units out.
		worldScrollRT.anchoredPosition = new Vector2 (worldScrollRTInitialX + screenWidth * (PlayerPrefsHelper.WorldIndex + 1), worldScrollRT.anchoredPosition.y);
		startAnimationSequence.Join (worldScrollRT.DOAnchorPosX (worldScrollRTInitialX, 0.5f).SetEase (Ease.OutQuad));

		int avatarIndex = CharacterPersistenceHelper.instance.getScreenIndexForId (PlayerPrefsHelper.AvatarId);
		playerScrollRT.anchoredPosition = new Vector2 (playerScrollRTInitialX + screenWidth * (avatarIndex + 1), playerScrollRT.anchoredPosition.y);
		// The player scroller is inserted 0.3 s before the timeline's current end, so it overlaps
		// the settings and shop slide.
		startAnimationSequence.Insert (startAnimationSequence.Duration () - 0.3f, playerScrollRT.DOAnchorPosX (playerScrollRTInitialX, 0.5f).SetEase (Ease.OutQuad));
	}

	/// <summary>
	/// Shows the total coins and shields, and counts keys and stars for the world panel on screen.
	/// Collected items count toward both the collected and the available totals, and Unavailable
	/// ones count toward neither.
	/// </summary>
	void updateStats ()
	{
		TotalCurrencyLabel.text = playerPrefsHelper.TotalCurrency.ToString();
		TotalShieldsLabel.text = playerPrefsHelper.TotalShields.ToString ();

		int keysInCurrentWorldAvailable = 0;
		int keysCollectedInCurrentWorld = 0;
		int collectedStars = 0;
		int starsToCollect = 0;
		WorldInfoSerializable currentWorldInfo = playerPrefsHelper.PersistentConfiguration.GameWorlds[currentWorldPanelIndex];
		for (int i = 0; i < currentWorldInfo.WorldLevels.Length; i++) {
			LevelInfoSerialisable levelInfo = currentWorldInfo.WorldLevels [i];
			// Example: keys of Available, Collected and Unavailable on three levels give "1/2".
			if (levelInfo.key == LevelConsumable.Available) {
				keysInCurrentWorldAvailable++;
			} else if (levelInfo.key == LevelConsumable.Collected) {
				keysInCurrentWorldAvailable++;
				keysCollectedInCurrentWorld++;
			}
			if (levelInfo.star == LevelConsumable.Available) {
				starsToCollect++;
			} else if (levelInfo.star == LevelConsumable.Collected) {
				starsToCollect++;
				collectedStars++;
			}
		}
		WorldKeysLabel.text = keysCollectedInCurrentWorld.ToString () + "/" + keysInCurrentWorldAvailable.ToString ();
		WorldStarsLabel.text = collectedStars.ToString () + "/" + starsToCollect.ToString ();
	}

	/// <summary>
	/// Refreshes every level button from saved progress. Regular worlds are handled in the first
	/// loop, the last world's secret panel after it, and then the character buttons.
	/// </summary>
	void updateWorldSelectView ()
	{
		// The loop stops one short of the end because the last world is laid out differently and
		// is handled after this loop.
		for (int worldIndex = 0; worldIndex < playerPrefsHelper.PersistentConfiguration.GameWorlds.Length - 1; worldIndex++) {
			WorldInfoSerializable worldInfoSer = playerPrefsHelper.PersistentConfiguration.GameWorlds [worldIndex];
			Transform worldPanel = persistentConfigHolder.GameWorlds [worldIndex].WorldPanel;
			Color worldTextColor = persistentConfigHolder.GameWorlds[worldIndex].LevelButtonTextColor;
			if (worldInfoSer != null) {				
				for (int i = 0; i < worldPanel.childCount; i++) {
					Button levelButton = worldPanel.GetChild (i).GetComponent<Button> ();
					Image[] levelButtonImages = levelButton.gameObject.GetComponentsInChildren<Image> ();
	
					// Per-iteration copies, so each click listener captures its own world and
					// level instead of the loop variables' final values.
					int worldIndexLocal = worldIndex;
					int levelIndexLocal = i;
					if (worldInfoSer.WorldLevels.Length > i) {
						LevelInfoSerialisable levelInfo = worldInfoSer.WorldLevels [i];
						if (levelInfo != null) {
							if (levelInfo.IsUnlocked) {
								levelButton.interactable = true;
								// Listeners are cleared first because this view is rebuilt on
								// every WorldSelect entry and after purchases, which would
								// otherwise stack duplicate handlers.
								levelButton.onClick.RemoveAllListeners ();
								levelButton.onClick.AddListener (() => {WorldSelect_OnLevelClick(worldIndexLocal, levelIndexLocal);});
								Image[] buttonImages = levelButton.GetComponentsInChildren<Image> ();
								foreach (Image image in buttonImages) {
									image.material = null;
								}
								levelButton.GetComponentInChildren<Text> ().color = worldTextColor;
							} else {
								levelButton.interactable = false;
								Image[] buttonImages = levelButton.GetComponentsInChildren<Image> ();
								foreach (Image image in buttonImages) {
									image.material = UIGrayscaleMaterial;
								}
								levelButton.GetComponentInChildren<Text>().color = DisabledLevelBtnTextColor;
							}
							// By position among the button's child images, 1 and 2 show the key
							// state: none, available, or available plus collected.
							switch (levelInfo.key) {
							case LevelConsumable.Unavailable:
								levelButtonImages [1].enabled = false;
								levelButtonImages [2].enabled = false;
								break;
							case LevelConsumable.Available:
								levelButtonImages [1].enabled = true;
								levelButtonImages [2].enabled = false;
								break;
							case LevelConsumable.Collected:
								levelButtonImages [1].enabled = true;
								levelButtonImages [2].enabled = true;
								break;
							}
							
							// Image 3 is the star. It is hidden when unavailable, grayscale while
							// still to collect, and full color once collected.
							switch (levelInfo.star) {
							case LevelConsumable.Unavailable:
								levelButtonImages [3].enabled = false;
								break;
							case LevelConsumable.Available:
								levelButtonImages [3].enabled = true;
								levelButtonImages [3].material = UIGrayscaleMaterial;
								break;
							case LevelConsumable.Collected:
								levelButtonImages [3].enabled = true;
								levelButtonImages [3].material = null;
								break;
							}
						}
					} else {
						// Buttons beyond the world's level data are disabled, grayed, stripped of
						// key and star icons, and left without a label.
						levelButton.interactable = false;
						Image[] buttonImages = levelButton.GetComponentsInChildren<Image> ();
						foreach (Image image in buttonImages) {
							image.material = UIGrayscaleMaterial;
						}
						levelButtonImages [1].enabled = false;
						levelButtonImages [2].enabled = false;
						levelButtonImages [3].enabled = false;
						levelButton.GetComponentInChildren<Text>().text = string.Empty;
					}
				}
			}
		}
		// The secret world is the last entry in both the saved worlds and the config holder's
		// list.
		int lastWorldIndex = playerPrefsHelper.PersistentConfiguration.GameWorlds.Length - 1;
		
		WorldInfoSerializable secretWorldInfoSer = playerPrefsHelper.PersistentConfiguration.GameWorlds [lastWorldIndex];
		Transform secretWorldPanel = persistentConfigHolder.GameWorlds [persistentConfigHolder.GameWorlds.Count - 1].WorldPanel;
		if (secretWorldInfoSer != null) {
			Transform NumberLevels = secretWorldPanel.GetChild (0);
			Transform NumberHoles = secretWorldPanel.GetChild (1);
			Button[] NumberHolesButtons = NumberHoles.GetComponentsInChildren<Button> (true);
			Button[] NumberLevelsButtons = NumberLevels.GetComponentsInChildren<Button>(true);

			// Each hole button stands for regular world i, and secret level buttons come in runs
			// of four per regular world.
			for (int i = 0; i < NumberHolesButtons.Length; i++) {
				Button NumberHoleButton = NumberHolesButtons [i];
				Image[] NumberHoleImage = NumberHoleButton.transform.GetComponentsInChildren<Image> (true);

				if (i < (playerPrefsHelper.PersistentConfiguration.GameWorlds.Length - 1)) {
					WorldInfoSerializable worldInfoSer = playerPrefsHelper.PersistentConfiguration.GameWorlds [i];
					if (!worldInfoSer.UnlockedImpossibleLevels) {
						// While world i's secret levels are locked, its four secret level buttons
						// are hidden. For example, world 2 hides buttons 8 to 11.
						for (int k = i * 4; k < i * 4 + 4; k++) {
							NumberLevelsButtons [k].gameObject.SetActive (false);
						}
						// Hole images from the last down to index 1 are grayed while the world's
						// UnlockedStars is below their position. For example, with 2 stars and
						// images 1 to 3, only image 3 is grayed.
						for (int k = NumberHoleImage.Length - 1; k > 0; k--) {
							if (worldInfoSer.UnlockedStars < k) {
								NumberHoleImage [k].material = UIGrayscaleMaterial;
							} else {
								NumberHoleImage [k].material = null;
							}
						}
					} else {
						// Once unlocked, the hole disappears and world i's four secret level
						// buttons are shown and wired to the secret world.
						Color worldTextColor = persistentConfigHolder.GameWorlds[i].LevelButtonTextColor;
						NumberHoleButton.gameObject.SetActive (false);
						for (int j = i * 4; j < i * 4 + 4; j++) {
							Button levelButton = NumberLevelsButtons [j];
							
							NumberLevelsButtons [j].gameObject.SetActive (true);
							LevelInfoSerialisable levelInfo = secretWorldInfoSer.WorldLevels [j];
							if (levelInfo != null) {
								levelButton.interactable = true;
								levelButton.onClick.RemoveAllListeners ();
								
								// j is the secret world's level index, and it doubles as the
								// button index within NumberLevels.
								int buttonIndexLocal = j;
								levelButton.onClick.AddListener (() => {
									WorldSelect_OnLevelClick (playerPrefsHelper.PersistentConfiguration.GameWorlds.Length - 1, buttonIndexLocal);
								});
								Image[] buttonImages = levelButton.GetComponentsInChildren<Image> ();
								foreach (Image image in buttonImages) {
									image.material = null;
								}
								// Unfinished secret levels keep their second image grayscale as a
								// marker.
								if (!levelInfo.isFinished) {
									buttonImages [1].material = UIGrayscaleMaterial;
								}
								levelButton.GetComponentInChildren<Text> ().color = worldTextColor;
							}
						}
					}
				}
			}
		}
		
		
		// char buttons
		for (int i = 0; i < CharacterPersistenceHelper.instance.Characters.Length; i++) {
			// Locked characters get a non-interactable, grayscale button. Unlocked ones are
			// restored to normal materials.
			Button button = CharacterPersistenceHelper.instance.Characters [i].gameObject.GetComponent<Button> ();
			button.interactable = CharacterPersistenceHelper.instance.Characters [i].CharacterInfoSerialisable.IsUnlocked;
			if (CharacterPersistenceHelper.instance.Characters [i].CharacterInfoSerialisable.IsUnlocked) {
				Image[] buttonImages = button.GetComponentsInChildren<Image> ();
				foreach (Image image in buttonImages) {
					image.material = null;
				}
			} else {
				Image[] buttonImages = button.GetComponentsInChildren<Image> ();
				foreach (Image image in buttonImages) {
					image.material = UIGrayscaleMaterial;
				}
			}
		}
	}
	
	/// <summary>
	/// Selects the character shown at screenIndex. An unlocked one becomes the saved avatar at
	/// once. A locked one shows the purchase button, which is interactable and in full color only
	/// when TotalCurrency covers the price.
	/// </summary>
	void updatePurchaseButtonForIndex (int screenIndex)
	{
		PurchaseCharBtn.SetActive (false);
		CharacterInfo charInfo = CharacterPersistenceHelper.instance.Characters[screenIndex];
		if (charInfo != null) {
			if (charInfo.CharacterInfoSerialisable.IsUnlocked) {
				PlayerPrefsHelper.SetAvatarId (charInfo.CharacterInfoSerialisable.Id);
			} else {
				PurchaseCharBtn.SetActive(true);
				Text btnText = PurchaseCharBtn.GetComponentInChildren<Text>();
				Image btnImage = PurchaseCharBtn.GetComponent<Image>();
				if (playerPrefsHelper.TotalCurrency >= charInfo.CharacterInfoSerialisable.PurchacePrice) {
					PurchaseCharBtn.GetComponent<Button>().interactable = true;
					btnImage.material = null;
					btnText.color = buttonLightYellowTextColor;
				} else {
					PurchaseCharBtn.GetComponent<Button>().interactable = false;
					btnImage.material = UIGrayscaleMaterial;
					btnText.color = DisabledLevelBtnTextColor;
				}
			}
			currentlySelectedCharacter = charInfo;
		}
	}

	void Play_Enter ()
	{
		updateShieldButtons ();
		PlayView.SetActive (true);
		TouchDetechButton.gameObject.SetActive (true);
	}

	void Play_Tick ()
	{

	}

	void Play_Exit ()
	{
		PlayView.SetActive (false);
	}

	/// <summary>
	/// The avatar is paused before the state switch so gameplay stops under the pause overlay.
	/// </summary>
	public void Play_OnPauseDown ()
	{
		levelLoadingManager.avatarController.ChangeStateToPause();
		currentState = UIStates.Pause;
	}

	/// <summary>
	/// Spends one coin for a shield. Both the shield buttons and the touch catcher are hidden while
	/// the avatar holds it, until AvatarControllerChangedStateToIdle shows them again.
	/// </summary>
	public void Play_OnShidleCoinButtonDown ()
	{
		ShieldButton.gameObject.SetActive (false);
		TouchDetechButton.gameObject.SetActive (false);
		levelLoadingManager.avatarController.StartHoldingShield ();
		playerPrefsHelper.TotalCurrency--;
		updateShieldButtons();
	}

	public void Play_OnShidleShieldsButtonDown ()
	{
		ShieldButtonShields.gameObject.SetActive (false);
		TouchDetechButton.gameObject.SetActive (false);
		levelLoadingManager.avatarController.StartHoldingShield ();
		playerPrefsHelper.TotalShields--;
		updateShieldButtons();
	}

	/// <summary>
	/// The first touch in play hides the touch catcher and both shield buttons.
	/// </summary>
	public void Play_OnTouchDetectButtonDown ()
	{
		TouchDetechButton.gameObject.SetActive (false);
		updateShieldButtons(true);
	}
		
	/// <summary>
	/// The saved total is clamped to the range 0 to 1,000,000, but the per-level counter receives
	/// the full amount. For example, 999,995 + 10 stores 1,000,000 while the counter grows by 10.
	/// </summary>
	public void IncreaseCurrency (int ammount)
	{
		playerPrefsHelper.TotalCurrency = Mathf.Clamp (playerPrefsHelper.TotalCurrency + ammount, 0, 1000000);
		increaseCollectedCoins (ammount);
	}

	public void IncreaseShield (int ammount)
	{
		playerPrefsHelper.TotalShields = Mathf.Clamp (playerPrefsHelper.TotalShields + ammount, 0, 1000000);
	}

	/// <summary>
	/// Shows at most one shield button: the free-shield button with its count when shields remain,
	/// otherwise the coin button. Both are hidden when hide is set, during a secret level, or while
	/// the avatar already has a shield.
	/// </summary>
	void updateShieldButtons (bool hide = false)
	{
		if (hide || levelLoadingManager.isLoadingSecretLevel || ((levelLoadingManager.avatarController != null) && levelLoadingManager.avatarController.hasShield)) {
			ShieldButtonShields.gameObject.SetActive (false);
			ShieldButton.gameObject.SetActive (false);
		} else {
			if (playerPrefsHelper.TotalShields > 0) {
				FreeShieldLeftText.text = playerPrefsHelper.TotalShields.ToString();
				ShieldButtonShields.gameObject.SetActive (true);
				ShieldButton.gameObject.SetActive (false);
			} else {
				ShieldButton.gameObject.SetActive (true);
				ShieldButtonShields.gameObject.SetActive (false);
			}
		}
	}

	public void AvatarControllerChangedStateToIdle ()
	{
		updateShieldButtons ();
		TouchDetechButton.gameObject.SetActive (true);
	}

	public void GoToSecretLevelInAnimation (TweenCallback callback)
	{
		upDownSpikesIn (callback, 0, "?", Color.white);
	}

	/// <summary>
	/// Dying in a secret level covers the screen after 0.5 s and returns to the level that led
	/// there. Elsewhere the death burst plays, timed to 70% of the avatar's death animation for
	/// both its delay and its length.
	/// </summary>
	public void OnPlayerDied ()
	{
		if (levelLoadingManager.isPlayinSecretLevel) {
			TweenCallback callback = () => {
				levelLoadingManager.ResumeLevelBeforeSecretLevel(true);
			};
			upDownSpikesIn (callback, 0.5f);

		} else {
			doDeathAnimation(AvatarController.DeathAnimationTime * 0.7f, AvatarController.DeathAnimationTime * 0.7f);
		}
	}

	/// <summary>
	/// Fills the continue prices and the coin total. The coin continue is enabled only when
	/// affordable and the ad continue only when an incentivised ad can be shown. Menu music starts
	/// 1 s after the transition sound.
	/// </summary>
	void Retry_Enter ()
	{
		TotalCurrencyText.text = playerPrefsHelper.TotalCurrency.ToString ();
		UseCoinButton.GetComponentInChildren<Text> (true).text = "CONTINUE " + playerPrefsHelper.PersistentConfiguration.CoinsToRetry.ToString () + "x";

		shouldSwitchToPlay = false;
		updateRetryUseCoinButton ();
		updateAdCountdownLabels ();
		RetryView.SetActive (true);
		UseAdButton.GetComponentInChildren<Text> ().text = "GET " + adCondtoller.coinsForIncentivised.ToString () + "x";
		UseAdButton.interactable = adCondtoller.CanShowIncentivised ();
		updateRetryCoinDisplay ();

		cachedSoundController.PlayMenuTransitionSound ();
		DOVirtual.DelayedCall(1f, () => cachedSoundController.PlayMenuMusic(true));
	}

	/// <summary>
	/// Polls the delayed switch armed by Retry_OnUseCoinClick and enters Play once the 0.2 s stamp
	/// has passed.
	/// </summary>
	void Retry_Tick ()
	{
		if (shouldSwitchToPlay) {
			if (switchToPlayTimeStamp < Time.time) {
				currentState = UIStates.Play;
				shouldSwitchToPlay = false;
			}
		}
	}

	void Retry_Exit ()
	{
		RetryView.SetActive (false);
	}

	/// <summary>
	/// Charges CoinsToRetry with no check of its own; updateRetryUseCoinButton keeps the button
	/// non-interactable when the coins fall short. The view hides at once, while the state change
	/// waits 0.2 s in Retry_Tick.
	/// </summary>
	public void Retry_OnUseCoinClick ()
	{
		playerPrefsHelper.TotalCurrency -= playerPrefsHelper.PersistentConfiguration.CoinsToRetry;
		RetryView.SetActive (false);
		switchToPlayTimeStamp = Time.time + 0.2f;
		shouldSwitchToPlay = true;

		//Analytics
		analyticsController.Retry(AnalyticsController.ContinueTypes.Coin);

		
		levelLoadingManager.avatarController.ResumeFromCheckpoint();
		cachedSoundController.ResumeLevelLoopMusic ();
	}

	public void Retry_OnUseAdClick ()
	{
		analyticsController.Retry(AnalyticsController.ContinueTypes.Ad);
		showIncentivisedAd ();
	}

	/// <summary>
	/// The restart runs in the death-burst callback at 0.5 s, when the spikes cover the screen. The
	/// retry view is hidden there and the state goes back to Play.
	/// </summary>
	public void Retry_OnRetryClick ()
	{
		analyticsController.Retry(AnalyticsController.ContinueTypes.Restart);

		TweenCallback callback = () => {
			RetryView.SetActive (false);
			levelLoadingManager.avatarController.RestartFromBeginning ();
			currentState = UIStates.Play;
		};

		float delay = 0f;
		float duration = 1f;
		doDeathAnimation(delay, duration, callback);

		cachedSoundController.PlayLevelStartMusic ();
	}

	/// <summary>
	/// Same route back to the menu as from Pause: cover, unload, switch to WorldSelect, uncover.
	/// </summary>
	public void Retry_OnBackToMenuClick ()
	{
		//Analytics
		analyticsController.Retry(AnalyticsController.ContinueTypes.Menu);
		analyticsController.QuitLevel();

		DOVirtual.DelayedCall(1f, () => cachedSoundController.PlayMenuMusic(false));

		TweenCallback callback = () => {
			levelLoadingManager.UnloadCurrentLevel();
			currentState = UIStates.WorldSelect;
			upDownSpikesOut();
		};
		upDownSpikesIn (callback);
	}

	/// <summary>
	/// Guarded so repeated death reports don't re-enter Retry and rerun its Enter hook.
	/// </summary>
	public void changeStateToRetry ()
	{
		if (currentState != UIStates.Retry) {
			currentState = UIStates.Retry;

		}
	}

	/// <summary>
	/// Punches the coin display and scrambles the number up to the current total over 1 s.
	/// </summary>
	void updateRetryCoinDisplay ()
	{
		RectTransform currencyButtonRT = TotalCurrencyText.transform.parent.gameObject.GetComponent<RectTransform> ();
		currencyButtonRT.DOPunchScale (currencyButtonRT.localScale * 0.12f, 1f, 1);
		TotalCurrencyText.DOText(playerPrefsHelper.TotalCurrency.ToString (), 1f, false, ScrambleMode.Numerals);
	}

	void updateRetryUseCoinButton ()
	{
		makeButtonInteractable (UseCoinButton, playerPrefsHelper.TotalCurrency >= playerPrefsHelper.PersistentConfiguration.CoinsToRetry);
	}

	/// <summary>
	/// Both slider pairs are synced from saved volumes. The finish-level shortcut is hidden outside
	/// debug builds.
	/// </summary>
	void Pause_Enter ()
	{
		SettingsSoundSB.value = PlayerPrefsHelper.SoundVolume;
		SettingsMusicSB.value = PlayerPrefsHelper.MusicVolume;

		PauseSoundSB.value = PlayerPrefsHelper.SoundVolume;
		PauseMusicSB.value = PlayerPrefsHelper.MusicVolume;

		if (!Debug.isDebugBuild) {
			FinishLevelBtn.gameObject.SetActive(false);
		}

		PauseView.SetActive (true);

		cachedSoundController.PlayMenuMusic (true);
	}

	void Pause_Tick ()
	{
		
	}

	void Pause_Exit ()
	{
		PauseView.SetActive (false);
	}

	public void Pause_OnResumeClick ()
	{
		levelLoadingManager.avatarController.ResumeFromPause();
		currentState = UIStates.Play;
		cachedSoundController.ResumeLevelLoopMusic ();
	}
	
	public void Pause_OnBackToMenuClick ()
	{
		analyticsController.QuitLevel();

		DOVirtual.DelayedCall(1f, () => cachedSoundController.PlayMenuMusic(false));

		TweenCallback callback = () => {
			levelLoadingManager.UnloadCurrentLevel();
			currentState = UIStates.WorldSelect;
			upDownSpikesOut();
		};
		upDownSpikesIn (callback);
	}

	public void Pause_OnSoundVolumeChanged ()
	{
		cachedSoundController.SetSoundVolume (PauseSoundSB.value);
	}

	public void Pause_OnMusicVolumeChanged ()
	{
		cachedSoundController.SetMusicVolume (PauseMusicSB.value);
	}

	public void Pause_OnFinishLevelClick ()
	{
		currentState = UIStates.Finish;
	}

	public void Pause_OnHighscoresClick ()
	{
		showHighscores ();
	}

	/// <summary>
	/// Scores the run and animates the result. The level score is coins collected times
	/// CoinToScoreConversionFactor plus levelIndexInGame times LevelIndexScoreMultiplier. Only the
	/// amount above the level's previous best is added to the total score and submitted.
	/// </summary>
	void Finish_Enter ()
	{
		CoinBarBG.fillAmount = 0f;
		FinishView.SetActive (true);
		updateAdCountdownLabels ();

		LevelInfoSerialisable currentlyPlayedLevel = playerPrefsHelper.PersistentConfiguration.GameWorlds[currentWorldIndex].WorldLevels [currentLevelIndex];
		BestScoreField.text = currentlyPlayedLevel.bestScore.ToString ();
		TotalScoreField.text = playerPrefsHelper.TotalScore.ToString ();
		MaxCoinsField.text = currentlyPlayedLevel.maxCoins.ToString ();


		// Example: with a factor of 10, 7 coins, levelIndexInGame 3 and a multiplier of 100, the
		// score is 70 + 300 = 370.
		int currentLevelBonus = currentlyPlayedLevel.levelIndexInGame * playerPrefsHelper.LevelIndexScoreMultiplier;
		int currentLevelCoins = currentlyPlayedLevel.maxCoins;
		int currentLevelCoinsCollected = coinsCollectedSinceLevelStart;
		int currentLevelCoinsToScore = currentLevelCoinsCollected * playerPrefsHelper.CoinToScoreConversionFactor;

		int bestCurrentLevelScore = currentlyPlayedLevel.bestScore;
		int currentLevelScore = currentLevelCoinsToScore + currentLevelBonus;

		int totalScore = playerPrefsHelper.TotalScore;

		// With a previous best of 200, the total gains 170 and the best becomes 370.
		// bestCurrentLevelScore and totalScore keep the old values for the animation below.
		if (currentLevelScore > currentlyPlayedLevel.bestScore) {
			playerPrefsHelper.TotalScore += currentLevelScore - currentlyPlayedLevel.bestScore;
			GameCenterHelper.AddScore (playerPrefsHelper.TotalScore);
			currentlyPlayedLevel.bestScore = currentLevelScore;
		}

		// The sequence shows the level bonus, then grows the coin bar and fills it to collected
		// over max coins while the coin score is added. The total and best fields change last, and
		// only when a new best was set.
		Sequence scoreTransitionAnimation = DOTween.Sequence ();

		scoreTransitionAnimation.Append (FinishBonusField.DOText (currentLevelBonus.ToString (), 1f, false, ScrambleMode.Numerals));

		scoreTransitionAnimation.Join (FinishBonusField.rectTransform.DOScale (Vector3.one * 1.8f, 0.3f));
		scoreTransitionAnimation.Join (FinishBonusField.DOColor (Color.white, 0.2f));

		scoreTransitionAnimation.Join (CurrentScoreField.DOText (currentLevelBonus.ToString (), 1f, false, ScrambleMode.Numerals));
		scoreTransitionAnimation.Join (CurrentScoreField.DOColor (Color.white, 0.2f));

		scoreTransitionAnimation.Join (CurrentScoreField.rectTransform.DOScale (Vector3.one * 1.8f, 0.3f));
		scoreTransitionAnimation.Append (CurrentScoreField.DOColor (initialTextColor, 0.2f));
		scoreTransitionAnimation.Join (CurrentScoreField.rectTransform.DOScale (Vector3.one, 0.3f));
		scoreTransitionAnimation.Join (FinishBonusField.rectTransform.DOScale (Vector3.one, 0.3f));

		scoreTransitionAnimation.Append (FinishBonusField.DOColor (initialTextColor, 0.2f));

		scoreTransitionAnimation.Append (CoinBar.DOScale (initialCoinBarScale * 1.2f, 0.5f));
		scoreTransitionAnimation.AppendInterval (0.2f);
	
		scoreTransitionAnimation.Join (CoinBarBG.DOFillAmount ((float)currentLevelCoinsCollected / (float)currentLevelCoins, 1f));

		scoreTransitionAnimation.Join (CurrentScoreField.DOText ((currentLevelCoinsToScore + currentLevelBonus).ToString(), 1f, false, ScrambleMode.Numerals));
		scoreTransitionAnimation.Join (CurrentScoreField.DOColor (Color.white, 0.2f));
		scoreTransitionAnimation.Join (CurrentScoreField.rectTransform.DOScale (Vector3.one * 1.8f, 0.3f));

		scoreTransitionAnimation.Join (CoinBonusField.DOText (currentLevelCoinsToScore.ToString (), 1f, false, ScrambleMode.Numerals));
		scoreTransitionAnimation.Join (CoinBonusField.DOColor (Color.white, 0.2f));
		scoreTransitionAnimation.Join (CoinBonusField.rectTransform.DOScale (Vector3.one * 1.8f, 0.3f));

		scoreTransitionAnimation.Append (CoinBar.DOScale (initialCoinBarScale, 0.5f));
		scoreTransitionAnimation.Join (CurrentScoreField.DOColor (initialTextColor, 0.2f));
		scoreTransitionAnimation.Join (CurrentScoreField.rectTransform.DOScale (Vector3.one, 0.3f));

		scoreTransitionAnimation.Join (CoinBonusField.DOColor (initialTextColor, 0.2f));
		scoreTransitionAnimation.Join (CoinBonusField.rectTransform.DOScale (Vector3.one, 0.3f));

		// Uses the values saved before the update so the displayed total ends at old total + gain,
		// matching what was stored.
		if (currentLevelScore > bestCurrentLevelScore) {
			scoreTransitionAnimation.Append (TotalScoreField.DOText ((totalScore + currentLevelScore - bestCurrentLevelScore).ToString(), 1f, false, ScrambleMode.Numerals));
			scoreTransitionAnimation.Join (TotalScoreField.rectTransform.DOScale (Vector3.one * 1.6f, 0.3f));
			scoreTransitionAnimation.Join (highscoresBtnRectTransform.DOScale (Vector3.one * 1.3f, 0.3f));
			scoreTransitionAnimation.Append (TotalScoreField.rectTransform.DOScale (Vector3.one, 0.3f));
			scoreTransitionAnimation.Join (highscoresBtnRectTransform.DOScale (Vector3.one, 0.3f));
			scoreTransitionAnimation.AppendCallback (() => {
				BestScoreField.text = currentLevelScore.ToString();
			});
		}

		cachedSoundController.PlayMenuMusic (true);
	}

	void Finish_Tick ()
	{

	}

	void Finish_Exit ()
	{
		FinishView.SetActive (false);
	}

	void initFinishView ()
	{
		//coin bar
		initialCoinBarScale = CoinBar.localScale;

		initialTextColor = CurrentScoreField.color;
		coinBarColor = CoinBarBG.color;

		highscoresBtnRectTransform = HighscoresBtn.gameObject.GetComponent<RectTransform>();
	}

	/// <summary>
	/// Loads the next level of the same world behind the spike cover. On the world's last level it
	/// returns to WorldSelect directly, without a transition.
	/// </summary>
	void loadNextLevelOrGoToNextWorld ()
	{
		if (currentLevelIndex + 1 < playerPrefsHelper.PersistentConfiguration.GameWorlds [currentWorldIndex].WorldLevels.Length) {
			currentLevelIndex++;
			TweenCallback callback = () => {
				cachedSoundController.SetCurrentWorldIndex (currentWorldIndex);
				cachedSoundController.SetCurrentLevelIndex (currentLevelIndex);
				levelLoadingManager.LoadLevel (playerPrefsHelper.PersistentConfiguration.GameWorlds [currentWorldIndex].WorldLevels [currentLevelIndex]);
			};
		

			string levelText = (currentLevelIndex+1).ToString ();
			upDownSpikesIn(callback, 0, levelText, persistentConfigHolder.GameWorlds[currentWorldIndex].LevelButtonTextColor);
			resetCoinCounter ();
		} else {
			currentState = UIStates.WorldSelect;
		}
	}

	public void changeStateToFinish ()
	{
		if (currentState != UIStates.Finish) {
			currentState = UIStates.Finish;
			
		}
	}

	/// <summary>
	/// One-shot unlock message. The level's flag is cleared before use, so this returns true at
	/// most once per flag, and then returns to the menu with the unlock popup shown.
	/// </summary>
	bool showUnlockScreen ()
	{
		if (!levelLoadingManager.CurrentlyLoadedLevel.showUnlockMessage) {
			return false;
		}

		levelLoadingManager.CurrentlyLoadedLevel.showUnlockMessage = false;

		DOVirtual.DelayedCall(1f, () => cachedSoundController.PlayMenuMusic(false));

		TweenCallback callback = () => {
			levelLoadingManager.UnloadCurrentLevel();
			currentState = UIStates.WorldSelect;
			UnlockedDungeonView.SetActive(true);
			upDownSpikesOut();
		};
		upDownSpikesIn (callback);
		return true;
	}

	public void Finish_OnNextClick ()
	{
		// Dependencies are unlocked before any navigation so the next level or unlock message
		// reflects the finished level.
		playerPrefsHelper.UnlockDependenciesForFinishedLevel (currentWorldIndex, currentLevelIndex);
		if (showUnlockScreen ()) {
			return;
		}

		levelLoadingManager.UnloadCurrentLevel ();
		loadNextLevelOrGoToNextWorld ();
	}

	public void Finish_OnMenuClick ()
	{
		playerPrefsHelper.UnlockDependenciesForFinishedLevel (currentWorldIndex, currentLevelIndex);
		if (showUnlockScreen ()) {
			return;
		}

		DOVirtual.DelayedCall(1f, () => cachedSoundController.PlayMenuMusic(false));

		TweenCallback callback = () => {
			levelLoadingManager.UnloadCurrentLevel();
			currentState = UIStates.WorldSelect;
			upDownSpikesOut();
		};
		upDownSpikesIn (callback);
	}

	public void Finish_OnHighscoresClick ()
	{
		showHighscores();
	}

	/// <summary>
	/// Closes the unlock popup and jumps the world scroller to screen 1, syncing arrows, title and
	/// stats as a drag would.
	/// </summary>
	public void Finish_UnlockedDungeonOkClick ()
	{
		UnlockedDungeonView.SetActive(false);
		WorldScrollRect.GoToScreen(1, false);
		OnLeveSelectPanelDragEnded(1);
	}

	/// <summary>
	/// Caches the sound controller, which Start's order relies on. The debug buttons appear only in
	/// debug builds, and restore-purchase stays hidden.
	/// </summary>
	void initSettings ()
	{
		cachedSoundController = Grid.Instance.SoundController;
		RestorePurchaseButton.SetActive (false);
		if (Debug.isDebugBuild) {
			DebugButtons.SetActive (true);
		} else {
			DebugButtons.SetActive (false);
		}
	}

	void Settings_Enter ()
	{
		Image settingsViewImg = SettingsWiew.GetComponent<Image>();
		// The overlay is lighter (alpha 0.3) over the menus and darker (0.78) when opened from any
		// other state.
		if (previousState == UIStates.Start || previousState == UIStates.WorldSelect) {
			settingsViewImg.color = new Color(0f,0f,0f,0.3f);
		} else {
			settingsViewImg.color = new Color(0f,0f,0f,0.78f);
		}

		SettingsSoundSB.value = PlayerPrefsHelper.SoundVolume;
		SettingsMusicSB.value = PlayerPrefsHelper.MusicVolume;

		SettingsWiew.SetActive (true);
	}

	void Settings_Tick ()
	{

	}

	void Settings_Exit ()
	{
		SettingsWiew.SetActive (false);
	}

	public void Settings_OnSoundVolumeChanged ()
	{
		cachedSoundController.SetSoundVolume (SettingsSoundSB.value);
	}

	public void Settings_OnMusicVolumeChanged ()
	{
		cachedSoundController.SetMusicVolume (SettingsMusicSB.value);
	}

	/// <summary>
	/// Clears saved preferences and the local character configuration. The views on screen are not
	/// refreshed here.
	/// </summary>
	public void Settings_OnResetProgressClick ()
	{
		Grid.Instance.PlayerPrefsHelper.ResetPlayerPrefs ();
		CharacterPersistenceHelper.instance.DeleteLocalConfiguration ();
	}

	public void Settings_OnGetCoinClick ()
	{
		playerPrefsHelper.TotalCurrency += 10;
		updateStats ();
	}

	public void Settings_OnUnlockAllLevelsClick ()
	{
		playerPrefsHelper.UnlockAllLevels ();
	}

	public void Settings_OnFPSClick ()
	{
		HUDFPS hudFPS = GetComponent<HUDFPS>();
		hudFPS.enabled = !hudFPS.enabled;
	}

	/// <summary>
	/// Returns to whichever state opened Settings.
	/// </summary>
	public void Settings_OnBackClick ()
	{
		currentState = previousState;
	}

	public void Settings_OnHighscoresClick ()
	{
		showHighscores ();
	}

	public void Settings_OnRestorePurchaseClick ()
	{
		iAPController.RestorePurchases ();
	}
		
	void initShop ()
	{
		iAPController = Grid.Instance.IAPCcntroller;
	}

	void Shop_Enter ()
	{
		Image shopViewImage = ShopView.GetComponent<Image>();
		if (previousState == UIStates.Start || previousState == UIStates.WorldSelect) {
			shopViewImage.color = new Color(0f,0f,0f,0.3f);
		} else {
			shopViewImage.color = new Color(0f,0f,0f,0.78f);
		}

		UpdateShopViewUI ();
		ShopView.SetActive (true);
	}

	void Shop_Tick ()
	{

	}

	void Shop_Exit ()
	{
		ShopView.SetActive (false);
	}

	/// <summary>
	/// Swaps the unlock-all offer for its owned marker once the remove-ads purchase is recorded.
	/// The coin total is set directly, or punched and scrambled when animated is true.
	/// </summary>
	public void UpdateShopViewUI (bool animated = false)
	{
		print ("UI: update currency display in shop view!");
		if (Grid.Instance.PlayerPrefsHelper.PurchasedRemoveAds) {
			makeButtonInteractable (ShopUnlockAllBtn, false);
			UnlockAll.SetActive (true);
			ShopGetEpicTextGO.SetActive (false);
			ShopUnlocksAllTextGO.SetActive (false);
		} else {
			makeButtonInteractable (ShopUnlockAllBtn, true);
			UnlockAll.SetActive (false);
			ShopGetEpicTextGO.SetActive (true);
			ShopUnlocksAllTextGO.SetActive (true);
		}


		if (!animated) {
			TotalCurrencyShop.text = playerPrefsHelper.TotalCurrency.ToString ();
		} else {
			RectTransform currencyButtonRT = TotalCurrencyShop.transform.parent.gameObject.GetComponent<RectTransform> ();
			currencyButtonRT.DOPunchScale (currencyButtonRT.localScale * 0.12f, 1f, 1);
			TotalCurrencyShop.DOText(playerPrefsHelper.TotalCurrency.ToString (), 1f, false, ScrambleMode.Numerals);
		}


	}

	public void Shop_OnSmallBundleClick ()
	{
		iAPController.BuyProductID (IAPController.kProductIDCoinsSmall);
	}

	public void Shop_OnMediumBundleClick ()
	{
		iAPController.BuyProductID (IAPController.kProductIDCoinsMedium);
	}

	public void Shop_OnLargeBundleClick ()
	{
		iAPController.BuyProductID (IAPController.kProductIDCoinsLarge);
	}

	public void Shop_OnEpicClick ()
	{
		iAPController.BuyProductID (IAPController.kProductIDUnlockAll);
	}

	public void Shop_OnBackClick()
	{
		currentState = previousState;
	}

	/// <summary>
	/// With ads removed the three countdown labels are hidden. They are not re-shown here if that
	/// changes.
	/// </summary>
	void updateAdCountdownLabels ()
	{
		if (!playerPrefsHelper.PurchasedRemoveAds) {
			string adCountdownString = "AD COUNTDOWN: " + adCondtoller.PlaysBeforeAd;
			AdCountdownLabelWS.text = adCountdownString;
			AdCountdownLabelRetry.text = adCountdownString;
			AdCountdownLabelFinish.text = adCountdownString;
		} else {
			AdCountdownLabelWS.gameObject.SetActive(false);
			AdCountdownLabelRetry.gameObject.SetActive(false);
			AdCountdownLabelFinish.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The preloader, which also pauses the avatar, is shown only if an ad actually started.
	/// AdFinishedShowing hides it again.
	/// </summary>
	public bool TryToShowAdd ()
	{
		bool showedAd = adCondtoller.TryToShowAd ();

		if (showedAd) {
			showPreloader (true);
		}
		return showedAd;
	}

	/// <summary>
	/// Shows the preloader before asking for the rewarded ad. IncentivisedAdEndedComplete hides it
	/// and grants the coins only when the ad completed.
	/// </summary>
	void showIncentivisedAd ()
	{
		showPreloader (true);
		adCondtoller.ShowIncentivised ();
	}

	public void RescaleUIToFitBanner (float height)
	{
	}

	public void AdFinishedShowing ()
	{
		showPreloader (false);
	}

	public void IncentivisedAdEndedComplete (bool complete)
	{
		showPreloader (false);

		if (complete) {
			playerPrefsHelper.TotalCurrency += adCondtoller.coinsForIncentivised;
			updateRetryUseCoinButton ();
			updateRetryCoinDisplay ();
			updateAdCountdownLabels ();
		}
	}

	/// <summary>
	/// Pauses or resumes the avatar along with the preloader. Both branches dereference the avatar
	/// controller, so a level avatar must exist.
	/// </summary>
	void showPreloader (bool show)
	{
		if (show) {
			levelLoadingManager.avatarController.ChangeStateToPause ();
		} else {
			levelLoadingManager.avatarController.ResumeFromPause ();
		}
		PreloaderView.SetActive (show);
	}

	void showHighscores ()
	{
		GameCenterHelper.ShowLeaderboards ();
	}

	void resetCoinCounter ()
	{
		coinsCollectedSinceLevelStart = 0;
	}

	void increaseCollectedCoins (int ammount)
	{
		coinsCollectedSinceLevelStart += ammount;
	}

	/// <summary>
	/// Enabled buttons get one fixed text color and a fully opaque second image. Disabled ones get
	/// another text color and that image at half alpha. Buttons with fewer than two images only get
	/// the text change.
	/// </summary>
	void makeButtonInteractable (Button button, bool interactable)
	{
		button.interactable = interactable;
		if (interactable) {
			Text buttonText = button.GetComponentInChildren<Text> ();
			if (buttonText != null) {
				buttonText.color = new Color(0.9607843f, 0.85882354f, 0.38431373f, 1f);
			}
			Image[] images = button.GetComponentsInChildren<Image> ();
			if (images.Length>1) {
				Image image = images[1];
				image.color = new Color(image.color.r, image.color.g, image.color.b, 1f);
			}
		} else {
			Text buttonText = button.GetComponentInChildren<Text> ();
			if (buttonText != null) {
				buttonText.color = new Color(0.4392157f, 0.42352942f, 0.15686275f, 1f);
			}
			Image[] images = button.GetComponentsInChildren<Image> ();
			if (images.Length > 1) {
				Image image = images[1];
				image.color = new Color(image.color.r, image.color.g, image.color.b, 0.5f);
			}
		}
	}



	/// <summary>
	/// The mask stays off until a transition runs.
	/// </summary>
	void initTransitions ()
	{
		TransitionMask.SetActive (false);
		levelTextRT = LevelText.GetComponent<RectTransform> ();
	}

	/// <summary>
	/// Drops each spike from the top of the canvas to 0 while scaling it up by 12 over 0.5 s, each
	/// with a random start of up to 0.05 s after delay. The optional label slides in over the
	/// second half, and the callback fires at delay + 0.5 s, when the screen is covered.
	/// </summary>
	void upDownSpikesIn (TweenCallback callback = null, float delay = 0f, string levelText = null, Color textColor = default(Color))
	{
		Vector3 spikeScaleIncrease = new Vector3(12,12,1);
		float duration = 0.5f;
		transitionAS = DOTween.Sequence ();
		for (int i = 0; i < LoadLevelTransitionSpikes.Length; i++) {
			RectTransform rt = LoadLevelTransitionSpikes [i];
			rt.localScale = Vector3.one;
			rt.anchoredPosition = new Vector2 (rt.anchoredPosition.x, screenHeight);
			// A random stagger of 0 to 0.05 s per spike, so they don't land in lockstep.
			float tweenDelay = UnityEngine.Random.value * 0.05f + delay;
			transitionAS.Insert(tweenDelay, rt.DOBlendableScaleBy (spikeScaleIncrease, duration));
			transitionAS.Insert(tweenDelay, rt.DOAnchorPosY (0, duration));
		}

		levelTextRT.anchoredPosition = new Vector2 (levelTextRT.anchoredPosition.x, screenHeight);
		if (!string.IsNullOrEmpty(levelText)) {
			LevelText.text = levelText;
			LevelText.color = textColor;
			// For example, with delay 0 the label starts at 0.25 s and settles at 0.5 s, together
			// with the callback.
			transitionAS.Insert(delay + duration / 2f , levelTextRT.DOAnchorPosY (0, duration / 2f));
			takeTextOut = true;
		}

		if (callback != null) {
			transitionAS.InsertCallback (delay + duration, callback);
		}

		TransitionMask.SetActive (true);

		cachedSoundController.PlayMenuTransitionSound ();
	}

	/// <summary>
	/// Lifts the cover. The callback runs first, then the label leaves if it came in, then the
	/// spikes shrink to scale 1 and slide below the canvas. The mask turns off at the end.
	/// </summary>
	void upDownSpikesOut (TweenCallback callback = null)
	{
		// Reads the timeline from an earlier upDownSpikesIn, which must have run first. A cover
		// still in progress is finished at once so the spikes start leaving from their covered
		// pose.
		if (transitionAS.IsPlaying ()) {
			transitionAS.Complete ();
		}

		float duration = 0.5f;
		transitionAS = DOTween.Sequence ();
		if (callback != null) {
			transitionAS.AppendCallback(callback);
		}
		if (takeTextOut) {
			takeTextOut = false;
			transitionAS.Append(levelTextRT.DOAnchorPosY (-screenHeight, duration));
		}
		
		for (int i = 0; i < LoadLevelTransitionSpikes.Length; i++) {
			RectTransform rt = LoadLevelTransitionSpikes[i];
			float tweenDelay = UnityEngine.Random.value * 0.05f;
			transitionAS.Insert (tweenDelay, rt.DOScale (Vector3.one, duration));
			transitionAS.Insert (tweenDelay, rt.DOAnchorPosY (-screenHeight, duration));
		}

		// Appended after the inserted tweens, so the mask goes off only once every spike has left.
		transitionAS.AppendCallback (() => {
			TransitionMask.SetActive (false);
		});
	}

	/// <summary>
	/// Each spike grows from zero for half the duration minus its random stagger, then shrinks back
	/// from the halfway point. The callback runs at the midpoint, behind full cover. For example,
	/// delay 0 and duration 1 give the callback at 0.5 s and the mask off at 1 s.
	/// </summary>
	void doDeathAnimation (float delay, float duration, TweenCallback callback = null)
	{
		deathAS = DOTween.Sequence ();
		float halfdur = duration * 0.5f;
		Vector3 spikeScaleIncrease = new Vector3(10,15,4);
		for (int i = 0; i < DeathTransitionSpikes.Length; i++) {
			RectTransform rt = DeathTransitionSpikes[i];
			rt.localScale = Vector3.zero;
			float del = UnityEngine.Random.value * 0.05f;
			deathAS.Insert(delay + del, rt.DOBlendableScaleBy(spikeScaleIncrease, halfdur - del));
			deathAS.Insert(delay + halfdur, rt.DOScale(Vector3.zero, halfdur-del).SetEase (Ease.OutCubic));
		}

		if (callback != null) {
			deathAS.InsertCallback (delay + halfdur, callback);
		}

		deathAS.InsertCallback (delay + duration, () => {
			DeathMask.SetActive (false);
		});
		DeathMask.SetActive (true);
	}


	/// <summary>
	/// Once the loader is done, uncovering starts with the callback, so the level is shown and Play
	/// is entered before the spikes leave.
	/// </summary>
	public void LevelLoaderFinishedWorking ()
	{

		TweenCallback showLevelCallback = () => {
			levelLoadingManager.ShowLoadedLevel ();
			currentState = UIStates.Play;
		};
		upDownSpikesOut(showLevelCallback);
	}

}
