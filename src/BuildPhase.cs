/// <summary>
/// Three build phases, Wait, Build and Reload, numbered 0 to 2 implicitly.
/// </summary>
public enum BuildPhase {
	Wait,
	Build,
	Reload
}
