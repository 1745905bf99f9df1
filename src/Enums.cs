/// <summary>
/// States of the avatar's state machine. The order is read by the code: the states before Death
/// react to hazards and the exit, and the cameras treat AccelerateIntoTube and later as a fall.
/// </summary>
public enum AvatarStates {
	Idle,
	Jumping,
	Sliding,
	ObliqueSliding,
	Running,
	Death,
	Finish,
	Pause,
	AccelerateIntoTube
}

/// <summary>
/// States of the menu flow driven by GameUIController.
/// </summary>
public enum UIStates {
	Start,
	WorldSelect,
	Play,
	Retry,
	Pause,
	Finish,
	Settings,
	Shop
}

public enum WorldType {
	Forest,
	Dungeon
}

/// <summary>
/// A level's key or star: Unavailable when the level has none, Available until it is picked up.
/// </summary>
public enum LevelConsumable {
	Unavailable,
	Available,
	Collected
}
