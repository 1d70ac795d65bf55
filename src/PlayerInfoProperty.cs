/// <summary>
/// Player info fields, with None at 0 ahead of Nickname, Color, IsReady and Score.
/// </summary>
public enum PlayerInfoProperty {
	None,
	Nickname,
	Color,
	IsReady,
	Score
}
