/// <summary>
/// Contract requiring one parameterless OnGUI method from each implementer.
/// </summary>
public interface IUseOnGUI  {
	
	void OnGUI ();
	
}
