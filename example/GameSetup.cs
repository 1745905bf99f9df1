using System;
using System.IO;
using StandIn;
using UnityEngine;

/// <summary>
/// What the Unity project holds besides the scripts: its settings and its build list of scenes,
/// built in code with placeholder art. The example and the tests start the game through this.
/// </summary>
public static class GameSetup {

	public const string SplashScene = "Splash";
	public const string MainScene = "Main";

	/// <summary>
	/// The levels of each world, in the order of the configuration; every one is a scene.
	/// </summary>
	public static readonly string[] ForestLevels = { "Forest1", "Forest2", "Forest3", "Forest4" };
	public static readonly string[] DungeonLevels = { "Dungeon1", "Dungeon2", "Dungeon3", "Dungeon4" };
	/// <summary>
	/// Four secret levels for each of the two worlds, as the secret world's panel lays them out.
	/// </summary>
	public static readonly string[] SecretLevels = { "Secret1", "Secret2", "Secret3", "Secret4", "Secret5", "Secret6", "Secret7", "Secret8" };

	/// <summary>
	/// The ad conditions the AdController downloads at start (example/adconditions.json, the keys are
	/// the ones it parses); the same text is its bundled fallback.
	/// </summary>
	public const string AdConditionsFileName = "adconditions.json";

	public static string AdConditionsJson {
		get { return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, AdConditionsFileName)); }
	}

	/// <summary>
	/// The project settings: layers, physics queries, version, portrait screen, where the saves go and
	/// whether this is a development build. Also puts a copy of the ad conditions file where its URL
	/// points, in the data folder.
	/// </summary>
	public static void Configure(string dataPath, bool development) {
		Host.Layers[8] = "Avatar";
		Host.Layers[9] = "Wall";
		Host.Layers[10] = "Rope";
		Host.Layers[11] = "Cage";
		Physics2D.queriesHitTriggers = false;
		Host.Version = "1.0";
		Host.SetScreen(1080, 1920);
		Host.DataPath = dataPath;
		Host.DevelopmentBuild = development;

		Directory.CreateDirectory(dataPath);
		File.WriteAllText(AdConditionsPath, AdConditionsJson);
	}

	public static string AdConditionsPath {
		get { return Path.Combine(Host.DataPath, AdConditionsFileName); }
	}

	public static string AdConditionsURL {
		get { return new Uri(Path.GetFullPath(AdConditionsPath)).AbsoluteUri; }
	}

	/// <summary>
	/// The build list: 0 the splash, 1 the main scene, then every level scene the configuration names.
	/// </summary>
	public static void RegisterScenes() {
		Host.RegisterScene(SplashScene, MainSceneBuilder.BuildSplash);
		Host.RegisterScene(MainScene, MainSceneBuilder.Build);
		// One layout serves every level of the two worlds; each level's portal leads to its own
		// secret level (the forest's to the first four, the dungeon's to the last four).
		for (int i = 0; i < ForestLevels.Length; i++) {
			string secret = SecretLevels[i];
			Host.RegisterScene(ForestLevels[i], () => LevelScenes.BuildLevel(secret));
		}
		for (int i = 0; i < DungeonLevels.Length; i++) {
			string secret = SecretLevels[ForestLevels.Length + i];
			Host.RegisterScene(DungeonLevels[i], () => LevelScenes.BuildLevel(secret));
		}
		foreach (string level in SecretLevels) {
			Host.RegisterScene(level, LevelScenes.BuildSecretLevel);
		}
	}
}
