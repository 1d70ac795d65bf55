/// <summary>
/// Game modes with None at -1, where values skip 4 and 6 and Practice and WaitingForPlayers follow
/// Classic as 8 and 9.
/// </summary>
public enum GameModeType {
	None = - 1,
	Collector,
	PingPong,
	Snake,
	Free,
	Tutorial = 5,
	Classic = 7,
	Practice,
	WaitingForPlayers
}
