/*
 * Sends Unity Analytics custom events that describe a player's progress through levels: starting,
 * finishing, quitting and retrying. On Awake the component registers itself with the Grid
 * singleton. On Start it caches the level loading manager. The event methods read from that
 * manager the currently loaded level and, depending on the event, the elapsed time, death count
 * and checkpoint index. Each event method sends nothing when no level is loaded.
 */
using System.Collections.Generic;
using Teltavex.WorkSpacer;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsController : WorkSpacerWorker {

    /// <summary>
    /// Set in Start and used by every event method without a null check, so those methods must not
    /// be called before Start has run.
    /// </summary>
    private LevelLoadingManager levelLoadingManager;

    /// <summary>
    /// Passed to Retry and sent as the member's name, so ContinueTypes.Coin is reported as the
    /// string "Coin"; renaming a member changes the reported value.
    /// </summary>
    public enum ContinueTypes {
        Restart,
        Coin,
        Ad,
        Menu
    }

    // Use this for initialization
    void Awake () {
        // When the Grid refuses registration, the AnalyticsController found on this game object
        // may be destroyed and Awake stops without further setup.
        if (!Grid.Instance.RegisterAnalyticsController(this))
        {
            AnalyticsController analyticsController = gameObject.GetComponent<AnalyticsController>();
            if (analyticsController != null && analyticsController != Grid.Instance.PlayerPrefsHelper)
            {
                Destroy(analyticsController);
            }
            return;
        }
    }

    void Start()
    {
        levelLoadingManager = Grid.Instance.LevelLoadingManager;
    }

    public override void StartWorking()
    {
        // empty - analytics controller is not working from the beginning
    }

    public void StartLevel()
    {
        var currentlyLoadedLevel = levelLoadingManager.CurrentlyLoadedLevel;
        // With no loaded level there is no index or scene name to report, so the event is skipped
        // rather than sent with empty data.
        if (currentlyLoadedLevel == null)
        {
            return;
        }
        int levelIndex = currentlyLoadedLevel.levelIndexInGame;
        string sceneName = currentlyLoadedLevel.SceneName;

        Analytics.CustomEvent("StartLevel", new Dictionary<string, object> {
            {"Level index in game", levelIndex},
            {"Scene name", sceneName}
        });
    }

    public void FinishLevel()
    {
        var currentlyLoadedLevel = levelLoadingManager.CurrentlyLoadedLevel;
        if (currentlyLoadedLevel == null)
        {
            return;
        }
        float time = levelLoadingManager.CurrentLeveltime;
        int levelIndex = currentlyLoadedLevel.levelIndexInGame;
        string sceneName = currentlyLoadedLevel.SceneName;
        // Deaths are read from the avatar controller at call time, so the count reflects the
        // moment the level ends.
        int deaths = levelLoadingManager.avatarController.NumberOfDeaths;
        Analytics.CustomEvent("FinishLevel", new Dictionary<string, object> {
            {"Time to finish", time},
            {"Level index in game", levelIndex},
            {"Scene name", sceneName},
            {"Deaths number", deaths}
        });
    }

    public void QuitLevel()
    {
        var currentlyLoadedLevel = levelLoadingManager.CurrentlyLoadedLevel;
        if (currentlyLoadedLevel == null)
        {
            return;
        }
        float time = levelLoadingManager.CurrentLeveltime;
        int levelIndex = currentlyLoadedLevel.levelIndexInGame;
        string sceneName = currentlyLoadedLevel.SceneName;
        int deaths = levelLoadingManager.avatarController.NumberOfDeaths;
        // The checkpoint index records where in the level the player was when leaving.
        int checkpoint = levelLoadingManager.avatarController.CheckpointIndex;
        Analytics.CustomEvent("QuitLevel", new Dictionary<string, object> {
            {"Time in level", time},
            {"Level index in game", levelIndex},
            {"Scene name", sceneName},
            {"Deaths number", deaths},
            {"Checkpoint index", checkpoint}
        });
    }

    /// <summary>
    /// Reports the same level state as QuitLevel, plus how the player chose to continue.
    /// </summary>
    public void Retry(ContinueTypes continueType)
    {
        var currentlyLoadedLevel = levelLoadingManager.CurrentlyLoadedLevel;
        if (currentlyLoadedLevel == null)
        {
            return;
        }
        int levelIndex = currentlyLoadedLevel.levelIndexInGame;
        string sceneName = currentlyLoadedLevel.SceneName;
        float time = levelLoadingManager.CurrentLeveltime;
        int deaths = levelLoadingManager.avatarController.NumberOfDeaths;
        int checkpoint = levelLoadingManager.avatarController.CheckpointIndex;
        string continueTypeName = continueType.ToString();
        // The result is kept only for the debug log below.
        AnalyticsResult result = Analytics.CustomEvent("Retry", new Dictionary<string, object> {
            {"Time in level", time},
            {"Level index in game", levelIndex},
            {"Scene name", sceneName},
            {"Deaths number", deaths},
            {"Continue", continueTypeName},
            {"Checkpoint index", checkpoint}
        });
        // Logging the send result only in debug builds keeps release logs unchanged.
        if (Debug.isDebugBuild)
        {
            Debug.Log("ANALYTICS:" + result);
        }
    }
}
