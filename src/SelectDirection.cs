/// <summary>
/// Selection directions, where None at 0 is the default value before the four directions.
/// </summary>
public enum SelectDirection {
	None,
	Up,
	Down,
	Left,
	Right
}
