using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The worlds and levels as set in the editor, on the same object as PlayerPrefsHelper and
/// GameUIController. The last world is the secret one: its levels are shown in blocks of four, one
/// block for each other world.
/// </summary>
public class PersistentConfigurationHolder : MonoBehaviour {
	public List<WorldInfo> GameWorlds;
}

/// <summary>
/// A world as set in the editor: its levels, the menu panel holding its level buttons and the
/// colour of their labels.
/// </summary>
[Serializable]
public class WorldInfo {
	public string WorldName;
	public LevelInfo[] WorldLevels;
	public Transform WorldPanel;
	public Color LevelButtonTextColor;
}
