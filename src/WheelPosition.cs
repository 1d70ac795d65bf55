/// <summary>
/// Normal is +1 and Inverse is -1, usable as a sign.
/// </summary>
public enum WheelPosition {
	Normal = 1,
	Inverse = -1,
}
