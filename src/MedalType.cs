/// <summary>
/// Medal ranks with None at -1 and values rising from Bronze at 0 to Gold at 2.
/// </summary>
public enum MedalType {
	None = - 1,
	Bronze,
	Silver,
	Gold
}
