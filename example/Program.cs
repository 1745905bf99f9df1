using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Starts the game as the player does and plays a session of commands, one a line, from a file or
/// standard input: wait SECONDS, tap, click NAME, drag NAME POSITION, slide NAME VALUE, print NAME,
/// quit. Options: --development (a development build), --data PATH (where the saves go).
/// </summary>
public static class Program {

	public static int Main(string[] args) {
		string file = null;
		bool development = false;
		// The stand-in's default: a folder under the user's home.
		string dataPath = Host.DataPath;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--development") {
				development = true;
			} else if (args[i] == "--data" && i + 1 < args.Length) {
				dataPath = args[++i];
			} else if (args[i].StartsWith("--")) {
				Console.Error.WriteLine("usage: Example [FILE] [--development] [--data PATH]");
				return 2;
			} else {
				file = args[i];
			}
		}

		GameSetup.Configure(dataPath, development);
		GameSetup.RegisterScenes();
		Host.Boot();

		TextReader input = file != null ? new StreamReader(file) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) {
				continue;
			}
			Console.WriteLine("> " + line);
			if (!run(line)) {
				break;
			}
		}
		if (!Host.Quitting) {
			Host.Quit();
		}
		Console.WriteLine(Host.Errors.Count == 0 ? "Done, no errors." : "Done, " + Host.Errors.Count + " error(s).");
		return 0;
	}

	// Runs one command; false once the game has quit.
	static bool run(string line) {
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		string argument = words.Length > 1 ? words[1] : null;
		switch (words[0]) {
		case "wait":
			Host.Run(number(argument));
			break;
		case "tap":
			Host.Tap();
			Host.Step();
			break;
		case "click":
			if (!Host.Click(argument)) {
				Console.WriteLine("nothing clicked: no active, interactable button " + argument);
			}
			break;
		case "drag":
			if (!Host.Drag(argument, number(words.Length > 2 ? words[2] : null))) {
				Console.WriteLine("nothing dragged: no active scroll view " + argument);
			}
			break;
		case "slide":
			if (!Host.Slide(argument, number(words.Length > 2 ? words[2] : null))) {
				Console.WriteLine("nothing slid: no active, interactable scrollbar " + argument);
			}
			break;
		case "print":
			Console.WriteLine(describe(argument));
			break;
		case "quit":
			Host.Quit();
			return false;
		default:
			Console.WriteLine("unknown command: " + words[0]);
			break;
		}
		return !Host.Quitting;
	}

	static float number(string text) {
		float value;
		if (text == null || !float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
			Console.WriteLine("expected a number, got " + (text ?? "nothing"));
			return 0f;
		}
		return value;
	}

	// The object's active state, position, texts and state machine state.
	static string describe(string name) {
		GameObject go = find(name);
		if (go == null) {
			return name + ": not found";
		}
		StringBuilder text = new StringBuilder(name);
		text.Append(go.activeInHierarchy ? ": active" : ": inactive");
		Vector3 p = go.transform.position;
		text.AppendFormat(CultureInfo.InvariantCulture, ", position ({0:0.00}, {1:0.00})", p.x, p.y);

		GameUIController ui = go.GetComponent<GameUIController>();
		if (ui != null) {
			text.Append(", UI state " + ui.publicCurrentState);
		}
		AvatarController avatar = go.GetComponent<AvatarController>();
		if (avatar != null) {
			text.Append(", avatar state " + avatar.publicCurrentState);
			text.AppendFormat(CultureInfo.InvariantCulture, ", deaths {0}, play time {1:0.00}s", avatar.NumberOfDeaths, avatar.currentLevelPlayTime);
		}
		CoinController coin = go.GetComponent<CoinController>();
		if (coin != null) {
			text.Append(coin.isConsumed ? ", consumed" : ", not consumed");
		}
		Button button = go.GetComponent<Button>();
		if (button != null) {
			text.Append(button.interactable ? ", interactable" : ", not interactable");
		}
		Scrollbar scrollbar = go.GetComponent<Scrollbar>();
		if (scrollbar != null) {
			text.AppendFormat(CultureInfo.InvariantCulture, ", value {0:0.00}", scrollbar.value);
		}
		// The texts on screen under it (not for the whole menu canvas).
		List<string> texts = new List<string>();
		foreach (Text label in ui != null ? new Text[0] : go.GetComponentsInChildren<Text>()) {
			if (label.text.Length > 0) {
				texts.Add("\"" + label.text + "\"");
			}
		}
		if (texts.Count > 0) {
			text.Append(", text " + string.Join(" ", texts));
		}
		return text.ToString();
	}

	// An active object by name, else any object of the loaded scenes and of the Grid prefab.
	static GameObject find(string name) {
		GameObject go = GameObject.Find(name);
		if (go != null) {
			return go;
		}
		List<GameObject> roots = new List<GameObject>();
		for (int i = 0; i < SceneManager.sceneCount; i++) {
			roots.AddRange(SceneManager.GetSceneAt(i).GetRootGameObjects());
		}
		GameObject grid = GameObject.Find("Grid");
		if (grid != null) {
			roots.Add(grid);
		}
		foreach (GameObject root in roots) {
			Transform found = search(root.transform, name);
			if (found != null) {
				return found.gameObject;
			}
		}
		return null;
	}

	static Transform search(Transform t, string name) {
		if (t.name == name) {
			return t;
		}
		foreach (Transform child in t) {
			Transform found = search(child, name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}
}
