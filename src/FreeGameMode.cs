using UnityEngine;
using uLink;

// Free play
// Just drive through the track, and see what happens

public class FreeGameMode : GameMode
{
	float startTime;
	
	void Awake()
	{
		serverClass = typeof(FreeGameModeServer);
	}
	
	void Start()
	{
		startTime = Time.time;
	}
	
	public override float GetProgress()
	{
		// There is no limit, so the value goes past 1 after 300 seconds.
		return (Time.time-startTime) / 300.0f;
	}
}
