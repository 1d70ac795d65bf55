/*
 * Sets up practice mode: it pairs with PracticeGameModeServer, times each player separately, and
 * takes the checkpoint count as its maximum score.
 */
using UnityEngine;
using System.Collections.Generic;

public class PracticeGameMode : GameMode
{	
	public TrackGenerateSettings testTrack;
	float startTime;
	
	public List<Player> finishedPlayers = new List<Player>();
	
	/// <summary>
	/// Gives "wings" or "nowings" depending on whether vehicle wings are enabled.
	/// </summary>
	public string trackPrefix { get { return vehicleWingsEnabled?"wings":"nowings"; } }
	
	void Awake () {
		serverClass = typeof(PracticeGameModeServer);
		timerSource = TimerSource.Player;
	}

	void Start () {
		startTime = Time.time;
	}
	
	public override float GetProgress () {
		// 150 seconds after Start this gives 0.5; the value is not clamped and passes 1 after 300
		// seconds.
		return (Time.time - startTime) / 300f;
	}
	public override float GetMaxScore ()
	{
		return CheckpointElement.checkpoints.Count;
	}
}
