/// <summary>
/// Horizontal placement choice: Center (the default) or Random.
/// </summary>
public enum TrackAttachmentPositionHorizontal {
    Center,
    Random,
}
