/// <summary>
/// State event kinds, numbered implicitly from StateChange at 0 to PracticeStartRound at 7.
/// </summary>
public enum StateEventType {
	StateChange,
	StartShowTitle,
	StartHideTitle,
	StartCountdown,
	StartRace,
	AdminRequestGameMode,
	PracticeEndRound,
	PracticeStartRound
}
