using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Lives on the Grid prefab. Loads each level's scene additively next to the main scene, holds its
/// avatar until the menu shows the level, and takes the avatar into a secret level and back out of
/// the portal it used.
/// </summary>
public class LevelLoadingManager : MonoBehaviour {

	/// <summary>
	/// The avatar of the loaded level; null while no level is loaded.
	/// </summary>
	[HideInInspector]
	public AvatarController avatarController;

	/// <summary>
	/// The level being played: the same object as in PlayerPrefsHelper's configuration, so changes to
	/// it are saved. Null while no level is loaded.
	/// </summary>
	public LevelInfoSerialisable CurrentlyLoadedLevel { get; private set; }

	public bool isPlayinSecretLevel { get; private set; }

	/// <summary>
	/// True from the portal pickup until the secret level is shown; the shield buttons stay hidden.
	/// </summary>
	public bool isLoadingSecretLevel { get; private set; }

	/// <summary>
	/// True when the game was opened straight in a level scene (with a Grid prefab in it), not through
	/// the main scene.
	/// </summary>
	public bool IsInLevelScene { get; private set; }

	public float CurrentLeveltime {
		get {
			return avatarController != null ? avatarController.currentLevelPlayTime : 0f;
		}
	}

	/// <summary>
	/// The portal's position handed to AvatarPickedUpPortal is this far below the portal itself.
	/// </summary>
	private static readonly Vector3 portalOffset = new Vector3(0f, 0.3f, 0f);

	private Scene loadedScene;
	private Scene mainScene;

	// What the avatar left behind when it went into a secret level.
	private LevelInfoSerialisable levelBeforeSecretLevel;
	private Vector3 checkpointBeforeSecretLevel;
	private Vector3 portalPositionBeforeSecretLevel;
	private bool isResumingLevelBeforeSecretLevel;
	/// <summary>
	/// The shield the avatar carried through the last portal; it keeps it on the other side.
	/// </summary>
	private bool carriesShield;

	void Awake() {
		// In the main scene no level exists yet when the Grid wakes up.
		IsInLevelScene = FindObjectOfType<AvatarController>() != null;
	}

	void Start() {
		// Opened straight in a level: that level's avatar and saved entry are the current ones.
		if (IsInLevelScene && Grid.Instance.LevelLoadingManager == this) {
			avatarController = FindObjectOfType<AvatarController>();
			CurrentlyLoadedLevel = savedLevelWithName(SceneManager.GetActiveScene().name);
		}
	}

	/// <summary>
	/// Loads the level's scene next to the main scene. Once its avatar has started, the avatar is held
	/// paused and the menu is told, which shows the level with ShowLoadedLevel.
	/// </summary>
	public void LoadLevel(LevelInfoSerialisable level) {
		StartCoroutine(loadLevel(level));
	}

	IEnumerator loadLevel(LevelInfoSerialisable level) {
		// Set before the level's objects start, so the avatar's start event reports this level.
		CurrentlyLoadedLevel = level;

		AsyncOperation loading = SceneManager.LoadSceneAsync(level.SceneName, LoadSceneMode.Additive);
		yield return loading;

		loadedScene = SceneManager.GetSceneByName(level.SceneName);
		List<AvatarController> avatars = componentsInLoadedScene<AvatarController>();
		if (avatars.Count == 0) {
			Debug.LogError("LEVEL LOADING: no avatar in scene " + level.SceneName);
			yield break;
		}
		AvatarController avatar = avatars[0];

		// The avatar sets itself as GlobalVars.AvatarController at the end of its Start.
		while (avatar != null && GlobalVars.AvatarController != avatar) {
			yield return null;
		}
		if (avatar == null) {
			yield break;
		}

		avatarController = avatar;
		avatar.isInSecretLevel = isPlayinSecretLevel;
		avatar.DontStartAfterLevelLoad();
		Grid.Instance.SoundController.AvatarTransform = avatar.transform;
		CurrentlyLoadedLevel = level;

		GameUIController gameUIController = Grid.Instance.GameUIController;
		if (gameUIController != null) {
			gameUIController.LevelLoaderFinishedWorking();
		} else {
			ShowLoadedLevel();
		}
	}

	/// <summary>
	/// Called while the transition still covers the screen: the level becomes the active scene, its
	/// avatar and music start, and an avatar that came through a portal comes out of one.
	/// </summary>
	public void ShowLoadedLevel() {
		if (avatarController == null) {
			return;
		}

		if (!mainScene.IsValid()) {
			mainScene = SceneManager.GetActiveScene();
		}
		SceneManager.SetActiveScene(loadedScene);
		isLoadingSecretLevel = false;

		// Before the start, so no ad is tried for the return from a secret level.
		if (isResumingLevelBeforeSecretLevel) {
			avatarController.ResumeAfterSecretLevelWithCheckpoint(checkpointBeforeSecretLevel);
		}
		avatarController.StartAfterLevelLoad();
		Grid.Instance.SoundController.PlayLevelStartMusic();

		// The portal animations come after the start, which would turn the touch input back on.
		if (isPlayinSecretLevel) {
			// The secret level's own portal leads back; the avatar comes out of it.
			List<SecretLevelPortal> portals = componentsInLoadedScene<SecretLevelPortal>();
			if (portals.Count > 0) {
				avatarController.StartFromPortalWithAnimation(portals[0].transform.position - portalOffset, true);
			} else {
				avatarController.StartFromPortalWithAnimation(avatarController.transform.position);
			}
			giveShieldBack();
		} else if (isResumingLevelBeforeSecretLevel) {
			isResumingLevelBeforeSecretLevel = false;
			avatarController.StartFromPortalWithAnimation(portalPositionBeforeSecretLevel, true);
			SecretLevelPortal usedPortal = portalNearest(portalPositionBeforeSecretLevel + portalOffset);
			if (usedPortal != null) {
				usedPortal.UsePortal(true);
			}
			giveShieldBack();
		}
	}

	/// <summary>
	/// Unloads the level's scene and forgets its avatar and level; time runs normally again.
	/// </summary>
	public void UnloadCurrentLevel() {
		Time.timeScale = 1f;

		if (loadedScene.IsValid() && loadedScene.isLoaded) {
			if (mainScene.IsValid()) {
				SceneManager.SetActiveScene(mainScene);
			}
			// The level stops at once; its scene goes on a later frame.
			foreach (GameObject root in loadedScene.GetRootGameObjects()) {
				root.SetActive(false);
			}
			SceneManager.UnloadSceneAsync(loadedScene);
		}
		loadedScene = new Scene();

		avatarController = null;
		CurrentlyLoadedLevel = null;
		SoundController soundController = Grid.Instance.SoundController;
		if (soundController != null) {
			soundController.AvatarTransform = null;
		}
	}

	/// <summary>
	/// From a normal level: remembers where the avatar was, covers the screen and swaps the level for
	/// the portal's secret level. From inside a secret level the portal only leads back.
	/// </summary>
	public void AvatarPickedUpPortal(Vector3 lastCheckpointPosition, Vector3 portalPosition, bool hasShield, LevelInfo levelInfo, bool useCheckpoints) {
		carriesShield = hasShield;

		if (isPlayinSecretLevel) {
			coverScreen(() => {
				ResumeLevelBeforeSecretLevel(false);
			});
			return;
		}

		if (levelInfo == null || levelInfo.LevelInfoSerialisable == null) {
			Debug.LogError("LEVEL LOADING: the portal has no level to load");
			return;
		}

		levelBeforeSecretLevel = CurrentlyLoadedLevel;
		// A zero position means no checkpoint to ResumeAfterSecretLevelWithCheckpoint.
		checkpointBeforeSecretLevel = useCheckpoints ? lastCheckpointPosition : Vector3.zero;
		portalPositionBeforeSecretLevel = portalPosition;
		SecretLevelScheduler.ResetTimeSinceSecretLevel();
		isLoadingSecretLevel = true;

		LevelInfoSerialisable secretLevel = savedLevelWithName(levelInfo.LevelInfoSerialisable.SceneName);
		if (secretLevel == null) {
			secretLevel = levelInfo.LevelInfoSerialisable;
		}

		coverScreen(() => {
			UnloadCurrentLevel();
			// Set before the secret level's objects start: its portal reads it.
			isPlayinSecretLevel = true;
			LoadLevel(secretLevel);
		});
	}

	/// <summary>
	/// Leaves the secret level for the level the avatar came from: the avatar comes back out of the
	/// portal it took, that portal is used up, and a shield it carried out alive is kept. Does nothing
	/// outside a secret level.
	/// </summary>
	public void ResumeLevelBeforeSecretLevel(bool playerDied) {
		if (!isPlayinSecretLevel || levelBeforeSecretLevel == null) {
			return;
		}

		if (playerDied) {
			carriesShield = false;
		}

		UnloadCurrentLevel();
		// Cleared before the level's objects start, so its portals are normal ones again.
		isPlayinSecretLevel = false;
		isResumingLevelBeforeSecretLevel = true;
		LoadLevel(levelBeforeSecretLevel);
		levelBeforeSecretLevel = null;
	}

	void coverScreen(TweenCallback callback) {
		GameUIController gameUIController = Grid.Instance.GameUIController;
		if (gameUIController != null) {
			gameUIController.GoToSecretLevelInAnimation(callback);
		} else {
			callback();
		}
	}

	void giveShieldBack() {
		if (carriesShield) {
			avatarController.StartHoldingShield();
		}
		carriesShield = false;
	}

	/// <summary>
	/// The saved level with that scene name, looked up from the secret world backwards; null when
	/// none has it.
	/// </summary>
	LevelInfoSerialisable savedLevelWithName(string sceneName) {
		PlayerPrefsHelper playerPrefsHelper = Grid.Instance.PlayerPrefsHelper;
		if (playerPrefsHelper == null || playerPrefsHelper.PersistentConfiguration == null) {
			return null;
		}
		WorldInfoSerializable[] gameWorlds = playerPrefsHelper.PersistentConfiguration.GameWorlds;
		for (int i = gameWorlds.Length - 1; i >= 0; i--) {
			LevelInfoSerialisable level = gameWorlds[i].getLevelWithName(sceneName);
			if (level != null) {
				return level;
			}
		}
		return null;
	}

	SecretLevelPortal portalNearest(Vector3 position) {
		SecretLevelPortal result = null;
		float smallestDistance = float.MaxValue;
		foreach (SecretLevelPortal portal in componentsInLoadedScene<SecretLevelPortal>()) {
			float distance = (portal.transform.position - position).sqrMagnitude;
			if (distance < smallestDistance) {
				smallestDistance = distance;
				result = portal;
			}
		}
		return result;
	}

	List<T> componentsInLoadedScene<T>() where T : Component {
		List<T> result = new List<T>();
		if (loadedScene.IsValid() && loadedScene.isLoaded) {
			foreach (GameObject root in loadedScene.GetRootGameObjects()) {
				result.AddRange(root.GetComponentsInChildren<T>());
			}
		}
		return result;
	}
}
