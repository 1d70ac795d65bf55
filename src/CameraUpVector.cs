/// <summary>
/// Sources for the camera up vector, with zero kept for Undefined and explicit values 1 to 3.
/// </summary>
public enum CameraUpVector
{
	Undefined = 0,
	World = 1,
	TrackNormal = 2,
	Vehicle = 3
}
