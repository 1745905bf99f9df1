using System;

/// <summary>
/// A level as set in the editor, in a world of the PersistentConfigurationHolder or on a secret
/// level portal. The saved configuration holds copies of these, so changes made while playing are
/// never written back here.
/// </summary>
[Serializable]
public class LevelInfo {
	public LevelInfoSerialisable LevelInfoSerialisable;
}
