/// <summary>
/// The default zero value has no name, so it is not None (-1).
/// </summary>
public enum TrackButtonType {
	None = -1,
	Up = 1,
    Down = 2,
    ShapeChange = 3,
	ObstacleWall = 4,
	ObstacleLoop = 7,
	ObstacleVent = 8,
	ObstacleNarrow = 9,
}
