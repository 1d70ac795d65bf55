/// <summary>
/// Two kinds of music condition, Random at 0 and Progress at 1.
/// </summary>
public enum MusicConditionType{
	Random,
	Progress
}
