using System;

/// <summary>
/// A level's settings and the player's progress in it; this is what the levels file saves.
/// </summary>
[Serializable]
public class LevelInfoSerialisable {
	public string SceneName;
	public bool IsUnlocked;
	/// <summary>
	/// Scene names of the levels that finishing this one unlocks.
	/// </summary>
	public string[] UnlocksLevels = new string[0];
	public bool isFinished;
	/// <summary>
	/// Index of the world whose impossible (secret) levels the first finish of this level counts
	/// toward with a star; -1 for none.
	/// </summary>
	public int impossibleUnlockIndex = -1;
	public LevelConsumable star;
	public LevelConsumable key;
	public bool showUnlockMessage;
	public int bestScore;
	/// <summary>
	/// 1-based position of the level in the whole game, used for the score bonus.
	/// </summary>
	public int levelIndexInGame;
	/// <summary>
	/// On the first start of a new build, the editor's key and star states replace the saved ones
	/// (a saved Collected one stays when the editor has it Available).
	/// </summary>
	public bool overwriteUserData;
	public int maxCoins;

	/// <summary>
	/// With no argument, or null, the fields keep their defaults.
	/// </summary>
	public LevelInfoSerialisable(LevelInfoSerialisable oldLevel = null) {
		// A field copy with its own unlock list, so the new object shares no state with the old one.
		if (oldLevel != null) {
			this.SceneName = oldLevel.SceneName;
			this.IsUnlocked = oldLevel.IsUnlocked;
			this.UnlocksLevels = oldLevel.UnlocksLevels != null ? (string[])oldLevel.UnlocksLevels.Clone() : new string[0];
			this.isFinished = oldLevel.isFinished;
			this.impossibleUnlockIndex = oldLevel.impossibleUnlockIndex;
			this.star = oldLevel.star;
			this.key = oldLevel.key;
			this.showUnlockMessage = oldLevel.showUnlockMessage;
			this.bestScore = oldLevel.bestScore;
			this.levelIndexInGame = oldLevel.levelIndexInGame;
			this.overwriteUserData = oldLevel.overwriteUserData;
			this.maxCoins = oldLevel.maxCoins;
		}
	}
}
