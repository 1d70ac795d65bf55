/// <summary>
/// Vertical placement reference: Zero (the default) or TrackPlane.
/// </summary>
public enum TrackAttachmentVerticalPosition {
	Zero,
	TrackPlane,
}
