/*
 * Keeps the player's progress and settings in two places. Small values such as avatar, world, play
 * time and volumes live in PlayerPrefs and static fields. World and level progress, currency,
 * score and ad settings live in a PersistentConfiguration serialized to playerInfo.dat under the
 * persistent data path. On Awake, Init registers this component with the Grid singleton, loads the
 * PlayerPrefs values once and notes whether the app version changed. It then loads the file and
 * merges it into the level layout from the sibling PersistentConfigurationHolder, and progress is
 * written back when the app pauses or quits.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class PlayerPrefsHelper : MonoBehaviour {

    /// <summary>
    /// Live progress object; loadLocalWorldConfiguration replaces it wholesale, so a reference
    /// taken before Init or ResetPlayerPrefs points at a stale instance.
    /// </summary>
    public PersistentConfiguration PersistentConfiguration;

    /// <summary>
    /// Sibling component whose GameWorlds give the editor-authored level layout; it is the template
    /// both for a new save and for merging a loaded one.
    /// </summary>
    private PersistentConfigurationHolder levelsConfigurationHolder;

    private static string avatarIndexKey = "AvatarIndex";
    private static string isFirstInstallKey = "FirstInstallKey";
    private static string worldIndexKey = "WorldIndex";
    private static string totalPlayTimeKey = "totalPlayTimeKey";
    private static string lastSecretLevelPlayTimeKey = "lastSecretLevelPlayTimeKey";
    private static string soundVolumeKey = "SoundIsOnKey";
    private static string musicVolumeKey = "MusicIsOnKey";
    private static string lastBuildGUIDKey = "lastBuildGUIDKey";

    /// <summary>
    /// Read by PlayerSpriteAnimationController to pick the character animation; set it through
    /// SetAvatarId so the stored pref stays in step.
    /// </summary>
    public static int AvatarId;
    public static int WorldIndex;
    /// <summary>
    /// Play time stored by earlier sessions, loaded once in initPlayerPrefsValues; the current
    /// session is added only when TotalPlayTime is read.
    /// </summary>
    private static float _totalPlayTime;
    /// <summary>
    /// Cumulative play time in seconds: stored total plus seconds since this launch, e.g. 120
    /// stored and Time.time 30 gives 150, which saveLocalWorldConfiguration writes back. The setter
    /// only logs an error and changes nothing.
    /// </summary>
    public static float TotalPlayTime {
        get {
            return _totalPlayTime + Time.time;
        }
        set {
            Debug.LogError("TotalPlayTime is readonly");
        }
    }
    public static float LastSecretLevelPlayTime;

    [Header("CurrencySettings")]
    public int CoinToScoreConversionFactor = 100;
    public int LevelIndexScoreMultiplier = 100;

    /// <summary>
    /// Updates the static copy and the stored pref together, so later reads and the next launch
    /// agree.
    /// </summary>
    public static void SetAvatarId(int value) {
        AvatarId = value;
        PlayerPrefs.SetInt(avatarIndexKey, value);
    }

    public static void SetWorldIndex(int value) {
        WorldIndex = value;
        PlayerPrefs.SetInt(worldIndexKey, value);
    }

    /// <summary>
    /// Negative values are stored as 0, so spending more than is owned, e.g. TotalCurrency = 5 -
    /// 10, leaves 0 rather than -5; TotalShields and TotalScore follow the same rule.
    /// </summary>
    public int TotalCurrency {
        get {
            return PersistentConfiguration.TotalCurrency;
        }
        set {
            if (value < 0)
                PersistentConfiguration.TotalCurrency = 0;
            else
                PersistentConfiguration.TotalCurrency = value;
        }
    }

    public int TotalShields {
        get {
            return PersistentConfiguration.TotalShields;
        }
        set {
            if (value < 0)
                PersistentConfiguration.TotalShields = 0;
            else
                PersistentConfiguration.TotalShields = value;
        }
    }

    public int TotalScore {
        get {
            return PersistentConfiguration.TotalScore;
        }
        set {
            if (value < 0)
                PersistentConfiguration.TotalScore = 0;
            else
                PersistentConfiguration.TotalScore = value;
        }
    }

    public bool PurchasedRemoveAds {
        get {
            return PersistentConfiguration.PurchasedRemoveAds;
        }
        set {
            PersistentConfiguration.PurchasedRemoveAds = value;
        }
    }

    ////Levels

    public void UnlockDependenciesForFinishedLevel(int finishedWorldIndex, int finishedLevelIndex) {

        // The level is indexed directly, so both indices must be in range; the null check only
        // catches an empty slot.
        LevelInfoSerialisable finishedLevel = PersistentConfiguration.GameWorlds[finishedWorldIndex].WorldLevels[finishedLevelIndex];
        if (finishedLevel == null) {
            Debug.LogError("Wrong level index on finish level!");
            return;
        }

        //Unlock dependencies
        for (int worldIndex = 0; worldIndex < PersistentConfiguration.GameWorlds.Length; worldIndex++) {
            WorldInfoSerializable gameWorld = PersistentConfiguration.GameWorlds[worldIndex];

            for (int levelIndex = 0; levelIndex < gameWorld.WorldLevels.Length; levelIndex++) {
                //UNLOCK BY NAMES
                for (int unlockableIndex = 0; unlockableIndex < finishedLevel.UnlocksLevels.Length; unlockableIndex++) {
                    if (string.Equals(finishedLevel.UnlocksLevels[unlockableIndex], gameWorld.WorldLevels[levelIndex].SceneName)) {
                        gameWorld.WorldLevels[levelIndex].IsUnlocked = true;
                    }
                }
            }
        }

        // Stars are granted only on the first finish, because isFinished is set at the end of this
        // method; an impossibleUnlockIndex of -1 or less means the level awards no star.
        if (!finishedLevel.isFinished && finishedLevel.impossibleUnlockIndex > -1)
        {
            // The index names a world, not a level: its star count rises by one, and when it
            // passes 3, e.g. going from 3 to 4, that world's impossible levels open.
            WorldInfoSerializable impossibleWorld = PersistentConfiguration.GameWorlds[finishedLevel.impossibleUnlockIndex];
            impossibleWorld.UnlockedStars++;
            if (impossibleWorld.UnlockedStars > 3) {
                impossibleWorld.UnlockedImpossibleLevels = true;
            }

            finishedLevel.star = LevelConsumable.Collected;
        }

        finishedLevel.isFinished = true;
    }

    ////END Levels

    void Awake() {
        Init();
    }

    public void Init() {

        // A false result means another helper is already registered; this duplicate removes itself
        // unless it is the registered one, and skips loading so the shared state is not reloaded.
        if (!PrefabSingleton<Grid>.Instance.RegisterPlayerPrefsHelper(this)) {
            var toBeDestroyed = gameObject.GetComponent<PlayerPrefsHelper>();
            if (toBeDestroyed != null && toBeDestroyed != PrefabSingleton<Grid>.Instance.PlayerPrefsHelper) {
                Destroy(toBeDestroyed);
            }
            return;
        }

        initPlayerPrefsValues();

        // A stored version that differs from Application.version marks isFreshInstall and stores
        // the new version, so only the first launch after a version change counts as fresh.
        string lastBuildGUID = PlayerPrefs.GetString(lastBuildGUIDKey);
        string currentBuildGUID = Application.version;
        this.isFreshInstall = string.Compare(currentBuildGUID, lastBuildGUID) != 0; 
        if (this.isFreshInstall) {
            PlayerPrefs.SetString(PlayerPrefsHelper.lastBuildGUIDKey, Application.version);
        }

        // Order matters: the holder and isFreshInstall must both be set before
        // loadLocalWorldConfiguration, which reads the holder's worlds and, through the merge,
        // isFreshInstall.
        levelsConfigurationHolder = GetComponent<PersistentConfigurationHolder>();
        loadLocalWorldConfiguration();
    }

    /// <summary>
    /// Shared by all instances and the static accessors, so prefs are read once per run;
    /// ResetPlayerPrefs clears it to force a reread.
    /// </summary>
    private static bool didInit;

    /// <summary>
    /// Static so SoundVolume and MusicVolume can load the prefs before any helper has run Awake.
    /// </summary>
    private static void initPlayerPrefsValues() {

        if (didInit) {
            return;
        }
        didInit = true;

        AvatarId = PlayerPrefs.GetInt(avatarIndexKey);
        WorldIndex = PlayerPrefs.GetInt(worldIndexKey);
        _totalPlayTime = PlayerPrefs.GetFloat(totalPlayTimeKey);
        LastSecretLevelPlayTime = PlayerPrefs.GetFloat(lastSecretLevelPlayTimeKey);

        _soundVolume = PlayerPrefs.GetFloat(soundVolumeKey);
        _musicVolume = PlayerPrefs.GetFloat(musicVolumeKey);

        int isFirstInstall = PlayerPrefs.GetInt(isFirstInstallKey);

        // PlayerPrefs.GetInt returns 0 for a missing key, so on the first launch both volumes
        // default to 1; the flag written here makes later launches keep the stored volumes.
        if (isFirstInstall == 0) {
            _soundVolume = 1f;
            PlayerPrefs.SetFloat(soundVolumeKey, 1f);
            _musicVolume = 1f;
            PlayerPrefs.SetFloat(musicVolumeKey, 1f);
            PlayerPrefs.SetInt(isFirstInstallKey, 1);
        }
    }
    
    /// <summary>
    /// Builds the live configuration from the editor layout and copies progress from the save by
    /// world name and level scene name, so levels added, removed or reordered in the editor still
    /// line up with old saves. Levels with no saved match keep their editor values.
    /// </summary>
    private PersistentConfiguration getMergedLevelConfiguration(PersistentConfiguration loadedLevelsConfiguration) {

        PersistentConfiguration editorLevelsConfiguration = new PersistentConfiguration(levelsConfigurationHolder.GameWorlds);

        PersistentConfiguration mergedLevelConfiguration = new PersistentConfiguration(null);
        mergedLevelConfiguration.GameWorlds = new WorldInfoSerializable[editorLevelsConfiguration.GameWorlds.Length];

        //for every world in the scriptable object
        int index = 1;
        for (int worldIndex = 0; worldIndex < mergedLevelConfiguration.GameWorlds.Length; worldIndex++) {
            WorldInfoSerializable mergedWorld = new WorldInfoSerializable(null);
            mergedWorld.WorldName = editorLevelsConfiguration.GameWorlds[worldIndex].WorldName;
            mergedWorld.WorldLevels = new LevelInfoSerialisable[editorLevelsConfiguration.GameWorlds[worldIndex].WorldLevels.Length];

            WorldInfoSerializable loadedWorld = null;
            if (loadedLevelsConfiguration != null) {
                loadedWorld = loadedLevelsConfiguration.getWorldWithName(mergedWorld.WorldName);
            }

            if (loadedWorld != null) {
                mergedWorld.UnlockedImpossibleLevels = loadedWorld.UnlockedImpossibleLevels;
                mergedWorld.UnlockedStars = loadedWorld.UnlockedStars;
            }

            for (int levelIndex = 0; levelIndex < editorLevelsConfiguration.GameWorlds[worldIndex].WorldLevels.Length; levelIndex++) {
                // The merged level starts as the editor's level object, so any field not copied
                // below keeps its editor value.
                LevelInfoSerialisable mergedLevel = editorLevelsConfiguration.GameWorlds[worldIndex].WorldLevels[levelIndex];

                LevelInfoSerialisable loadedLevel = null;
                if (loadedWorld != null) {
                    loadedLevel = loadedWorld.getLevelWithName(mergedLevel.SceneName);
                }

                if (loadedLevel != null) {

                    // Normally star, key and unlock message come from the save. Only after a
                    // version change, for a level flagged overwriteUserData, do the editor values
                    // win, and even then a Collected key or star in the save is kept over an
                    // Available one.
                    if (!isFreshInstall || !editorLevelsConfiguration.GameWorlds[worldIndex].WorldLevels[levelIndex].overwriteUserData) {
                        mergedLevel.star = loadedLevel.star;
                        mergedLevel.key = loadedLevel.key;
                        mergedLevel.showUnlockMessage = loadedLevel.showUnlockMessage;
                    } else {
                        if (mergedLevel.key == LevelConsumable.Available && loadedLevel.key == LevelConsumable.Collected) {
                            mergedLevel.key = loadedLevel.key;
                        }
                        if (mergedLevel.star == LevelConsumable.Available && loadedLevel.star == LevelConsumable.Collected) {
                            mergedLevel.star = loadedLevel.star;
                        }
                    }

                    // Unlock state and best score always come from the save, whatever the flags
                    // above.
                    mergedLevel.IsUnlocked = loadedLevel.IsUnlocked;
                    mergedLevel.bestScore = loadedLevel.bestScore;
                }
                mergedLevel.levelIndexInGame = index++;

                mergedWorld.WorldLevels[levelIndex] = mergedLevel;
            }

            mergedLevelConfiguration.GameWorlds[worldIndex] = mergedWorld;
        }

        // Ad, currency, shield, score and purchase values are taken only from the save; the editor
        // layout supplies none of them.
        mergedLevelConfiguration.DidDownloadAdConfiguration = loadedLevelsConfiguration.DidDownloadAdConfiguration;
        mergedLevelConfiguration.SkippedAdsSoFar = loadedLevelsConfiguration.SkippedAdsSoFar;
        mergedLevelConfiguration.DidStartShowingAds = loadedLevelsConfiguration.DidStartShowingAds;

        mergedLevelConfiguration.CoinsToRetry = loadedLevelsConfiguration.CoinsToRetry;
        mergedLevelConfiguration.PlaysBeforeFirstAd = loadedLevelsConfiguration.PlaysBeforeFirstAd;
        mergedLevelConfiguration.PlaysBetweenAds = loadedLevelsConfiguration.PlaysBetweenAds;
        mergedLevelConfiguration.CoinsForIncentivised = loadedLevelsConfiguration.CoinsForIncentivised;
        mergedLevelConfiguration.TotalCurrency = loadedLevelsConfiguration.TotalCurrency;
        mergedLevelConfiguration.TotalShields = loadedLevelsConfiguration.TotalShields;
        mergedLevelConfiguration.TotalScore = loadedLevelsConfiguration.TotalScore;
        mergedLevelConfiguration.PurchasedRemoveAds = loadedLevelsConfiguration.PurchasedRemoveAds;

        return mergedLevelConfiguration;
    }
    /// <summary>
    /// Set by UnlockAllLevels; it stops saveLocalWorldConfiguration from writing the level file, so
    /// that unlock lasts only for this run.
    /// </summary>
    private bool dontSaveLevels;
    /// <summary>
    /// Used by the merge to let overwriteUserData levels take their editor values after a version
    /// change.
    /// </summary>
    private bool isFreshInstall;

    private static float _soundVolume;
    /// <summary>
    /// The getter triggers the one-time prefs load; the setter skips the PlayerPrefs write when the
    /// value is unchanged. MusicVolume works the same way.
    /// </summary>
    public static float SoundVolume {
        get {
            initPlayerPrefsValues();
            return _soundVolume;
        }
        set {
            if (_soundVolume == value)
                return;

            _soundVolume = value;
            PlayerPrefs.SetFloat(soundVolumeKey, value);
        }
    }

    private static float _musicVolume;
    public static float MusicVolume {
        get {
            initPlayerPrefsValues();
            return _musicVolume;
        }
        set {
            if (_musicVolume == value)
                return;

            _musicVolume = value;
            PlayerPrefs.SetFloat(musicVolumeKey, value);
        }
    }

    /// <summary>
    /// Unlocks every level and every world's impossible levels in memory only; see dontSaveLevels.
    /// </summary>
    public void UnlockAllLevels() {
        dontSaveLevels = true;
        for (int worldIndex = 0; worldIndex < PersistentConfiguration.GameWorlds.Length; worldIndex++) {
            PersistentConfiguration.GameWorlds[worldIndex].UnlockedImpossibleLevels = true;
            for (int levelIndex = 0; levelIndex < PersistentConfiguration.GameWorlds[worldIndex].WorldLevels.Length; levelIndex++) {
                LevelInfoSerialisable gameLevel = PersistentConfiguration.GameWorlds[worldIndex].WorldLevels[levelIndex];
                gameLevel.IsUnlocked = true;
            }
        }
    }


    /// <summary>
    /// Clears all prefs and the save file, then rebuilds the defaults: volumes back to 1 and a
    /// fresh level configuration with only the first level unlocked.
    /// </summary>
    public void ResetPlayerPrefs() {
        PlayerPrefs.DeleteAll();
        // The values kept from the prefs are read again from the emptied prefs.
        didInit = false;
        initPlayerPrefsValues();

        deleteLocalWorldConfiguration();
        loadLocalWorldConfiguration();
    }
    
    void saveLocalWorldConfiguration() {

        // Play times are saved before the dontSaveLevels check, so they persist even when level
        // progress is not written.
        PlayerPrefs.SetFloat(totalPlayTimeKey, TotalPlayTime);
        PlayerPrefs.SetFloat(lastSecretLevelPlayTimeKey, LastSecretLevelPlayTime);
        PlayerPrefs.Save();

        if (dontSaveLevels) {
            return;
        }

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file;
        if (File.Exists(Application.persistentDataPath + "/playerInfo.dat")) {
            file = File.OpenWrite(Application.persistentDataPath + "/playerInfo.dat");
        }
        else {
            file = File.Create(Application.persistentDataPath + "/playerInfo.dat");
        }

        // The finally block closes the file even if serialization throws.
        try {
            bf.Serialize(file, PersistentConfiguration);
        } finally {
            file.Close();
        }
    }

    void loadLocalWorldConfiguration() {

        // With a save file, its contents are merged into the editor layout; without one, the
        // editor layout is used as is.
        if (File.Exists(Application.persistentDataPath + "/playerInfo.dat")) {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/playerInfo.dat", FileMode.Open, FileAccess.Read);
            try {
                var loadedLevelsConfiguration = (PersistentConfiguration)bf.Deserialize(file);
                this.PersistentConfiguration = getMergedLevelConfiguration(loadedLevelsConfiguration);
            } finally {
                file.Close();
            }
        }
        else {
            this.PersistentConfiguration = new PersistentConfiguration(levelsConfigurationHolder.GameWorlds);
            // Same 1-based numbering as the merge, so new and merged saves index levels alike.
            var idx = 1;
            for (int i = 0; i < levelsConfigurationHolder.GameWorlds.Count; i++) {
                for (int levelIdx = 0; levelIdx < levelsConfigurationHolder.GameWorlds[i].WorldLevels.Length; levelIdx++) {
                    this.PersistentConfiguration.GameWorlds[i].WorldLevels[levelIdx].levelIndexInGame = idx++;
                }
            }
            // Only the first level of the first world starts unlocked; the holder must define at
            // least one world with one level.
            this.PersistentConfiguration.GameWorlds[0].WorldLevels[0].IsUnlocked = true;
        }
    }

    void deleteLocalWorldConfiguration() {

        File.Delete(Application.persistentDataPath + "/playerInfo.dat");
    }

    /// <summary>
    /// Progress is saved on quit and each time the app is paused; nothing is saved on resume.
    /// </summary>
    void OnApplicationQuit() {
        saveLocalWorldConfiguration();
    }

    void OnApplicationPause(bool paused) {

        if (paused) {
            saveLocalWorldConfiguration();
        }
    }
}
