/// <summary>
/// Forward is +1 and Backward is -1, so each value works as a sign.
/// </summary>
public enum TrackDirection {
    Forward = 1,
    Backward = -1,
}
