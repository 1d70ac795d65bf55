/// <summary>
/// Values are explicit and out of declaration order; default(TrackAttachmentType) is Reverb (0),
/// not None (-1).
/// </summary>
public enum TrackAttachmentType {
	None = -1,

	Reverb = 0,
	Tunnel = 2,
	Tunnel2 = 3,
	
	ObstacleVent = 4,
	ObstacleRight = 8,
	ObstacleCenter = 1,
	ObstacleLeft = 17,
	
	Info = 10,
	StartCap = 12,
	Checkpoint = 14,
	StartLights = 15,
	EndCap = 16,
	
	TrackEnergy = 18,
	Spine = 19,

	ButtonCenter = 20,
	JumpSnake = 21,
}
