/// <summary>
/// Where a timer's time comes from; None is the zero default.
/// </summary>
public enum TimerSource {
	None,
	Player,
	Global,
}
