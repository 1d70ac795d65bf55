/// <summary>
/// Three positions along a track piece: start, center or end.
/// </summary>
public enum TrackAttachmentPosition {
	Start,
	Center,
	End,
}
