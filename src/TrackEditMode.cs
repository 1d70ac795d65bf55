/// <summary>
/// Editing modes; Off is zero and therefore the default state.
/// </summary>
public enum TrackEditMode {
    Off,
    Track,
    Environment,
}
