using System;

/// <summary>
/// A world's levels and the player's progress in it, as the levels file saves it.
/// </summary>
[Serializable]
public class WorldInfoSerializable {
	public string WorldName;
	public LevelInfoSerialisable[] WorldLevels;
	/// <summary>
	/// Set once more than three stars of this world are collected; shows its levels in the secret
	/// world.
	/// </summary>
	public bool UnlockedImpossibleLevels;
	public int UnlockedStars;

	/// <summary>
	/// Copies the name and levels of a world set in the editor into new objects; null gives a world
	/// with no name and no levels.
	/// </summary>
	public WorldInfoSerializable(WorldInfo world) {
		if (world == null) {
			WorldLevels = new LevelInfoSerialisable[0];
			return;
		}

		WorldName = world.WorldName;
		WorldLevels = new LevelInfoSerialisable[world.WorldLevels.Length];
		for (int i = 0; i < WorldLevels.Length; i++) {
			WorldLevels[i] = new LevelInfoSerialisable(world.WorldLevels[i].LevelInfoSerialisable);
		}
	}

	/// <summary>
	/// Returns null when no level of this world has that scene name.
	/// </summary>
	public LevelInfoSerialisable getLevelWithName(string sceneName) {
		LevelInfoSerialisable result = null;
		foreach (LevelInfoSerialisable level in WorldLevels) {
			if (level != null && string.Equals(level.SceneName, sceneName)) {
				result = level;
				break;
			}
		}
		return result;
	}
}
