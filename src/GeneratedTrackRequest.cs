/// <summary>
/// A piece extruded along the sections that angle, slope, torque and length give.
/// </summary>
public class GeneratedTrackRequest : DynamicTrackRequest
{
	public float angle;
	public float slope;
	public float torque;
	public float length;
	public TrackShapeType shape;
}
