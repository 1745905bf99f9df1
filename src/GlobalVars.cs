/// <summary>
/// References and settings shared by the level objects.
/// </summary>
public static class GlobalVars {
	/// <summary>
	/// The avatar of the loaded level, set at the end of its Start.
	/// </summary>
	public static AvatarController AvatarController;
	/// <summary>
	/// Set by the ShakerManager of the main scene.
	/// </summary>
	public static ShakerManager ShakeManager;
	/// <summary>
	/// Multiplies the speed of the moving and rotating props; 1 is normal speed.
	/// </summary>
	public static float MovingObjectsSpeed = 1f;
}
