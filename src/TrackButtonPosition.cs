/// <summary>
/// Signed positions: Left is -1 and Right is +1 around Center at zero.
/// </summary>
public enum TrackButtonPosition {
    Left = -1,
    Center = 0,
    Right = 1,
}
