using UnityEngine;

/// <summary>
/// Server-side base for game modes. IsReadyForStart holds the start when a subclass overrides it to
/// return false.
/// </summary>
public abstract class GameModeServer : uLink.MonoBehaviour
{
	/// <summary>
	/// When true any new vehicles will have their motors disabled
	/// </summary>
	public bool freezeNewVehicles = false;

	public bool avatarsSpawned = false;
	
	public virtual bool IsReadyForStart()
	{
		return true;
	}
}
