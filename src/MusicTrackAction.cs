/// <summary>
/// Two actions for a music track, Play at 0 and Stop at 1.
/// </summary>
public enum MusicTrackAction {
	Play,
	Stop
}
