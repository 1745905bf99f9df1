using System;
using System.IO;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: each test starts from a new process (Host.Reset) with its own data folder, and
/// boots the example's build list of scenes as the player does.
/// </summary>
public abstract class GameTest : IDisposable {

	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest() {
		Host.Reset();
		forgetProcessStatics();
	}

	/// <summary>
	/// PlayerPrefsHelper keeps what it read from the prefs in statics, the Grid singleton whether the
	/// game quit, and AvatarController the screen shake it found; they outlive Host.Reset, and a new
	/// process starts them again.
	/// </summary>
	static void forgetProcessStatics() {
		const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
		typeof(PlayerPrefsHelper).GetField("didInit", statics).SetValue(null, false);
		typeof(PrefabSingleton<Grid>).GetField("applicationIsQuitting", statics).SetValue(null, false);
		typeof(AvatarController).GetField("screenShake", statics).SetValue(null, null);
	}

	/// <summary>
	/// Configures the project, registers the example's scenes and plays from the splash until the main
	/// scene's menu is up.
	/// </summary>
	protected void Boot(bool development = false) {
		GameSetup.Configure(DataPath, development);
		GameSetup.RegisterScenes();
		Host.Boot();
		Host.Run(4f);
	}

	/// <summary>
	/// Quits (the saves are written) and starts the game again over the same data folder.
	/// </summary>
	protected void Restart() {
		Relaunch();
		Boot();
	}

	/// <summary>
	/// Quits, and leaves a new process over the same data folder that has not booted yet.
	/// </summary>
	protected void Relaunch() {
		Host.Quit();
		Host.Reset();
		forgetProcessStatics();
	}

	/// <summary>
	/// Registers one scene built by the test, loads it and wakes it, for a part tried on its own.
	/// </summary>
	protected void LoadScene(Action build) {
		GameSetup.Configure(DataPath, false);
		Host.RegisterScene("Test", build);
		Host.Boot();
		Host.Step();
	}

	/// <summary>
	/// Builds one more scene beside what is loaded (after Boot, beside the main scene and its Grid)
	/// and wakes it on the next frame.
	/// </summary>
	protected void AddScene(Action build) {
		Host.RegisterScene("Test", build);
		SceneManager.LoadSceneAsync("Test", LoadSceneMode.Additive);
		Host.Step();
	}

	/// <summary>
	/// From the start screen, opens a level of world select as the player does, until it plays.
	/// </summary>
	protected static void StartLevel(string button = "Forest_Level1") {
		Click("StartPlayButton");
		Host.Run(1f);
		Click(button);
		Host.Run(2f);
	}

	protected static GameUIController UI {
		get { return Grid.Instance.GameUIController; }
	}

	protected static T Find<T>() where T : UnityEngine.Object {
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	protected static void Click(string name) {
		Assert.True(Host.Click(name), "nothing to click named " + name);
		Host.Step();
	}

	/// <summary>
	/// Every test also fails when the game logged an exception on the way.
	/// </summary>
	public void Dispose() {
		Exception[] errors = Host.Errors.ToArray();
		Host.Reset();
		if (Directory.Exists(DataPath)) {
			Directory.Delete(DataPath, true);
		}
		Assert.Empty(errors);
	}
}
