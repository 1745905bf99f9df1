using UnityEngine;

/// <summary>
/// The registry of the Grid prefab in the main scene. The managers register themselves in Awake;
/// a second copy of a manager (for example from a Grid prefab placed in a level scene for testing)
/// is refused and removes itself. Levels are loaded additively, so the registry stays for the whole
/// game.
/// </summary>
public class Grid : PrefabSingleton<Grid> {

	private SoundController soundController;
	private PlayerPrefsHelper playerPrefsHelper;
	private AdController adController;
	private AnalyticsController analyticsController;
	private GameCenterHelper gameCenterHelper;
	private GameUIController gameUIController;
	private IAPController iapController;
	private LevelLoadingManager levelLoadingManager;

	private int forestDestroyerIndex;
	private int dungeonDestroyerIndex;

	public SoundController SoundController {
		get {
			return soundController;
		}
	}

	public PlayerPrefsHelper PlayerPrefsHelper {
		get {
			return playerPrefsHelper;
		}
	}

	public AdController AdController {
		get {
			return adController;
		}
	}

	public AnalyticsController AnalyticsController {
		get {
			return analyticsController;
		}
	}

	public GameCenterHelper GameCenterHelper {
		get {
			return gameCenterHelper;
		}
	}

	public GameUIController GameUIController {
		get {
			return gameUIController;
		}
	}

	public IAPController IAPCcntroller {
		get {
			return iapController;
		}
	}

	/// <summary>
	/// The loading manager is not registered; it is found once on the prefab.
	/// </summary>
	public LevelLoadingManager LevelLoadingManager {
		get {
			if (levelLoadingManager == null) {
				levelLoadingManager = GetComponentInChildren<LevelLoadingManager>();
			}
			return levelLoadingManager;
		}
	}

	public bool RegisterSoundController(SoundController controller) {
		return register(ref soundController, controller);
	}

	public bool RegisterPlayerPrefsHelper(PlayerPrefsHelper helper) {
		return register(ref playerPrefsHelper, helper);
	}

	public bool RegisterAdController(AdController controller) {
		return register(ref adController, controller);
	}

	public bool RegisterAnalyticsController(AnalyticsController controller) {
		return register(ref analyticsController, controller);
	}

	public bool RegisterGameCenterHelper(GameCenterHelper helper) {
		return register(ref gameCenterHelper, helper);
	}

	public bool RegisterUIController(GameUIController controller) {
		return register(ref gameUIController, controller);
	}

	public bool RegisterIAPController(IAPController controller) {
		return register(ref iapController, controller);
	}

	/// <summary>
	/// Fills the slot when it is empty or its object was destroyed; a live holder, even the same
	/// object registering again, keeps it and the call returns false.
	/// </summary>
	private static bool register<T>(ref T slot, T candidate) where T : Object {
		if (slot != null) {
			return false;
		}
		slot = candidate;
		return true;
	}

	/// <summary>
	/// The destroyer prefab the next forest level shows: 0, 1, ... count - 1, then 0 again.
	/// </summary>
	public int ForestDestroyerIndex(int count) {
		return nextIndex(ref forestDestroyerIndex, count);
	}

	public int DungeonDestroyerIndex(int count) {
		return nextIndex(ref dungeonDestroyerIndex, count);
	}

	private static int nextIndex(ref int index, int count) {
		int result = index % count;
		index = (result + 1) % count;
		return result;
	}
}
