/// <summary>
/// Two placement modes for environment objects, Random at 0 and Checkpoint at 1.
/// </summary>
public enum EnvironmentPositionType {
	Random,
	Checkpoint
}
