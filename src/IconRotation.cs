/// <summary>
/// Values follow declaration order, so IconRotate at 0 is the default.
/// </summary>
public enum IconRotation {
	IconRotate,
	IconFollow,
	IconStatic,
	IconRotate3D
}
