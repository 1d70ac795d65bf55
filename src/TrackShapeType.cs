/// <summary>
/// The default value 0 is Medium, not Undefined (-1); 1 is unassigned.
/// </summary>
public enum TrackShapeType {
	Undefined = -1,
	Medium = 0,
	NarrowWall = 2,
	NarrowSlope = 3,
	MediumWall = 4,
	MediumWallWithAttachments = 6,
	Gap = 5,
}
