/*
 * Runs practice time trials on the server with one timer per player. Each checkpoint trigger
 * raises the player's score, and that score minus one is the index of the checkpoint reached. A
 * middle checkpoint shows how far the player is ahead of or behind the stored best split, or a
 * count of checkpoints reached. The last checkpoint saves the times, notes whether they give a
 * medal or a best time, and sends PracticeEndRound. The restart methods put players back at the
 * start, frozen for 2 seconds.
 */
using uLink;
using UnityEngine;
using System.Collections;

public class PracticeGameModeServer : GameModeServer
{
	protected PracticeGameMode gameMode;
	/// <summary>
	/// Set by race start and end; it gates checkpoint handling and RestartRoundAllPlayers.
	/// </summary>
	bool raceRunning;
	
	/// <summary>
	/// One set of results shared by all players; PrepareForRound resets it to false, false and -1.
	/// </summary>
	internal bool isNewMedal, isBestTime;
	internal float currentRaceEndTime;
	
	void Awake ()
	{
		gameMode = GetComponent<PracticeGameMode>();
	}
	 
	void OnDestroy ()
	{
	}
	
	// - - - - - - - - - - - - - #REGION GameMode events - - - - - - - - - - - - - -
	
	#region GameMode events
	
	// Called by GameModeServer
	void Server_OnCreateScene ()
	{
	}
	
	void Server_OnPreparePlayersForGame ()
	{
		avatarsSpawned = true;
		freezeNewVehicles = true;
		Game.playerManager.SpawnVehiclesForAllPlayers(gameMode.vehicleWingsEnabled);
		foreach (var player in Game.playerManager.players) {
			PrepareForRound(player);
		}
		
	}
	
	void Server_OnStartRace ()
	{
		StartRoundAllPlayers();
		raceRunning = true;
	}
	
	void Server_OnEndRace () {
		foreach (var player in Game.playerManager.players) {
			player.timer.RewindAndStop();
		}
		raceRunning = false;
	}

	void PrepareForRound (Player player)
	{
		player.timer.endTime = 0;
		player.timer.startTime = 0;
		player.timer.RewindAndStop();
		// Clearing the saved times makes the saved-time index line up with the checkpoint index in
		// the new round.
		player.timer.ClearSavedTimes();
		isNewMedal = false;
		isBestTime = false;
		currentRaceEndTime = -1;
	}
	
	void StartRound (Player player)
	{
		player.timer.Resume();
		player.vehicle.SetStatus(VehicleState.Car);
	}
	
	void Checkpoint (Player player, int checkpointId)
	{
		player.timer.SaveTime();
		// After SaveTime, times[k] is expected to hold the time at checkpoint k of this round.
		float[] times = player.timer.GetSavedTimes().ToArray();
		float[] bestTimes = BestTimes.GetBestTimeCheckpoints(TrackLoadManager.loadedTrackName);
		
		// time
		float lastTime = -1f;
		// A value of -1 marks a split or best time that is missing.
		if (times.Length > checkpointId)
			lastTime = times[checkpointId];
		float correspondingBestTime = -1f;
		if (bestTimes != null && bestTimes.Length > checkpointId) {
			correspondingBestTime = bestTimes[checkpointId];
		}
		
		string screenTextContent = string.Empty;
		// With a stored best, a split of 42.5 against a best of 40.0 shows the difference of 2.5;
		// without one, checkpoint index 2 of 10 shows "3/10".
		if (correspondingBestTime > -1f) {
			screenTextContent = string.Format( "{0}",  StringUtils.GetTimeDiffStringShort(lastTime - correspondingBestTime));
		} else {
			screenTextContent = string.Format( "{0}/{1}", checkpointId + 1, CheckpointElement.checkpoints.Count );
		}
		
		player.msg.ShowMessage(screenTextContent, 3.0f);
	}
	
	void EndRound (Player player, int checkpointId)
	{
		player.timer.SaveTime();
		player.timer.Pause();
		float[] times = player.timer.GetSavedTimes().ToArray();
		float[] bestTimes = BestTimes.GetBestTimeCheckpoints(TrackLoadManager.loadedTrackName);
		
		// time
		float lastTime = -1f;
		if (times.Length > checkpointId)
			lastTime = times[checkpointId];
		float correspondingBestTime = -1f;
		if (bestTimes != null && bestTimes.Length > checkpointId) {
			correspondingBestTime = bestTimes[checkpointId];
		}

		isNewMedal = BestTimes.IsNewMedal( TrackLoadManager.loadedTrackName, lastTime );
		// Counts as a best time when no stored best exists for this checkpoint, or when the new
		// time is faster.
		isBestTime = Mathf.Approximately(correspondingBestTime, -1f) || lastTime < correspondingBestTime;
		
		currentRaceEndTime = times[times.Length-1];
		if (isBestTime) {
			// The whole list of split times is stored, so later runs can compare each checkpoint
			// against it.
			BestTimes.SaveBestTime(TrackLoadManager.loadedTrackName, times);
		}
		
		// send end of round
		Game.stateManager.SendServerEvent( new StateEvent(StateEventType.PracticeEndRound) );
	}
	
	public void StartRoundAllPlayers ()
	{
		foreach (var player in Game.playerManager.players) {
			StartRound(player);
		}
		
		Game.stateManager.SendServerEvent( new StateEvent(StateEventType.PracticeStartRound) );
	}
	
	public void RestartRoundAllPlayers ()
	{
		// Only a running race is restarted; RestartRoundQuick has no such check.
		if (!raceRunning) {
			return;
		}
		
		foreach (var player in Game.playerManager.players) {
			// Each player gets their own coroutine, so every player waits out their own 2-second
			// freeze.
			StartCoroutine(RestartRound_Coroutine(player));
		}
		
		// send restart
		Game.stateManager.SendServerEvent( new StateEvent(StateEventType.PracticeStartRound) );
	}
	
	public void RestartRoundQuick (Player player)
	{
		StartCoroutine(RestartRoundWithoutDelay_Coroutine(player));
		
		// send restart
		Game.stateManager.SendServerEvent( new StateEvent(StateEventType.PracticeStartRound) );
	}
	
	IEnumerator RestartRound_Coroutine (Player player)
	{
		PrepareForRound(player);
		
		TrackElement start = Track.manager.GetLevelElementAtPos(0);
		// Every player respawns at spawn point 0 of the start element.
		player.vehicle.GetComponent<VehicleRespawner>().Respawn(start.spawn.spawnPoints[0].position, start.spawn.spawnPoints[0].rotation);
		player.vehicle.SetStatus(VehicleState.Freeze);
		
		// reset all checkpoints
		foreach (var cp in CheckpointElement.checkpoints) {
			cp.ResetForVehicle(player.vehicle);
		}
		// Resetting the score restarts the checkpoint index at 0 for the next trigger.
		player.info.SetScore(0);
		
		yield return new WaitForSeconds(2.0f);
		
		player.vehicle.SetStatus(VehicleState.Car);		
		StartRound(player);
	}
	
	IEnumerator RestartRoundWithoutDelay_Coroutine (Player player)
	{
		// The quick restart stops at once for a player without a vehicle, and it respawns through
		// the Respawn(TrackElement) overload.
		if (!player.vehicle) {
			yield break;
		}
		
		PrepareForRound(player);
		
		TrackElement start = Track.manager.GetLevelElementAtPos(0);
		player.vehicle.GetComponent<VehicleRespawner>().Respawn(start);
		player.vehicle.SetStatus(VehicleState.Freeze);
		
		// reset all checkpoints
		foreach (var cp in CheckpointElement.checkpoints) {
			cp.ResetForVehicle(player.vehicle);
		}
		player.info.SetScore(0);
		
		yield return new WaitForSeconds(2.0f);
		
		player.vehicle.SetStatus(VehicleState.Car);		
		StartRound(player);
	}
	
	void OnTimerFinished (Timer timer)
	{
		foreach (var player in Game.playerManager.players) {
			player.msg.ShowMessage(Localization.Get("gamemode/default/time_up"), 20.0f);
		}
		
		// Shows a 20-second time-up message to every player, then moves to the end-game state.
		Game.stateManager.fsm.SetState(new GameStateServerEndGame());
	}
	
	#endregion GameMode events
	
	// - - - - - - - - - - - - - #REGION Trigger events - - - - - - - - - - - - - -
	
	#region Trigger events
	
	void Event_OnCheckPointTriggerEnter (CheckpointTriggerEvent evt)
	{
		if (!raceRunning) {
			return;
		}
		
		gameObject.PlayClip(Display.sound.score);
		
		Player player = evt.vehicle.player;
		
		// add score so we can see which checkpoint the player reached
		int playerScore = player.info.score + 1;
		player.info.SetScore( playerScore );
		
		// calculate remaining checkpoints to determine end of challenge
		int rest = CheckpointElement.checkpoints.Count - playerScore;
		
		// challenge is complete
		if (rest == 0) {
			EndRound(player, playerScore - 1);
		}
		
		// save time to the list of times
		else {
			Checkpoint(player, playerScore - 1);
		}
	}
	#endregion Trigger events
}
