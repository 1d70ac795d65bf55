/// <summary>
/// Two wind kinds: Blow (the default) and Suck.
/// </summary>
public enum WindType {
	Blow,
	Suck,
}
