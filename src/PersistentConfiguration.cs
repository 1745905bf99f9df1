using System;
using System.Collections.Generic;

/// <summary>
/// Everything PlayerPrefsHelper saves to the levels file: the worlds with the player's progress,
/// the ad settings and counters, and the player's currency, shields and score.
/// </summary>
[Serializable]
public class PersistentConfiguration {
	public WorldInfoSerializable[] GameWorlds;

	// Ads
	public bool DidDownloadAdConfiguration;
	public int SkippedAdsSoFar;
	public bool DidStartShowingAds;
	public int CoinsToRetry;
	public int PlaysBeforeFirstAd = 5;
	public int PlaysBetweenAds = 5;
	public int CoinsForIncentivised = 10;

	// Player
	public int TotalCurrency;
	public int TotalShields;
	public int TotalScore;
	public bool PurchasedRemoveAds;

	/// <summary>
	/// Copies the worlds set in the editor into new objects, so play never changes the editor's
	/// ones; null gives a configuration with no worlds.
	/// </summary>
	public PersistentConfiguration(List<WorldInfo> gameWorlds) {
		if (gameWorlds == null) {
			GameWorlds = new WorldInfoSerializable[0];
			return;
		}

		GameWorlds = new WorldInfoSerializable[gameWorlds.Count];
		for (int i = 0; i < GameWorlds.Length; i++) {
			GameWorlds[i] = new WorldInfoSerializable(gameWorlds[i]);
		}
	}

	/// <summary>
	/// Returns null when no world has that name.
	/// </summary>
	public WorldInfoSerializable getWorldWithName(string worldName) {
		WorldInfoSerializable result = null;
		foreach (WorldInfoSerializable world in GameWorlds) {
			if (world != null && string.Equals(world.WorldName, worldName)) {
				result = world;
				break;
			}
		}
		return result;
	}
}
