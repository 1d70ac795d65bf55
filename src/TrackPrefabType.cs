/// <summary>
/// Explicit values with gaps (3, 4, 12–14 unassigned), so casting one of those integers gives an
/// unnamed value; None is 0 and the default. Most names describe a transition from one section
/// shape to another.
/// </summary>
public enum TrackPrefabType {
	None = 0,

	Curve = 1,
	Narrow = 2,
	
	DefaultToTunnel = 5,
	TunnelToDefault = 6,

	DefaultToNarrow = 7,
	DefaultToWide = 8,
	WideToDefault = 9,
	NarrowToDefault = 10,

	Looping = 11,
	
	DefaultWallToWide = 15,
	WideToDefaultWall = 16,
	DefaultWallToNarrow = 17,
	NarrowToDefaultWall = 18,
	
	GapStart = 19,
	GapEnd = 20,

	// DEVICE DELIVERY
	NarrowToDefaultWall2 = 21,
	WideToDefaultWall2 = 22,
	DefaultWall2ToWide = 23,
	DefaultWall2ToNarrow = 24,
	
	// EASY SECTIONS
	EasyToDefault = 25,
	DefaultToEasy = 26,

	DefaultToWall = 27,
	WallToDefault = 28,
	DefaultToWallWithAttachments = 29,
	WallWithAttachmentsToDefault = 30,
}
