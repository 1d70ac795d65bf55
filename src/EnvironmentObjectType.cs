/// <summary>
/// Object kinds with gaps in their numbering, where TrackDown through SnakeBoost continue on from 9
/// as 10 to 13.
/// </summary>
public enum EnvironmentObjectType {
	Undefined = -1,
	Rock,
	Rotor = 2,
	Boost = 7,
	TrackUp = 9,
	TrackDown,
	TrackShapeChange,
	Rocket,
	SnakeBoost
}
