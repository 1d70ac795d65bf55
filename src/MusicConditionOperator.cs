/// <summary>
/// Comparison operators with explicit values, Greater at 0, Equal at 1 and Less at 2.
/// </summary>
public enum MusicConditionOperator {
	Greater = 0,
	Equal = 1,
	Less = 2
}
