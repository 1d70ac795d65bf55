/*
 * Runs the ping-pong rules on the server. It builds the scene, spawns frozen vehicles and sets
 * round 1. A gate trigger restarts the round timer. When the timer runs out, BuildEnd grows the
 * track until its end checks out, then caps it with a checkpoint. Reaching that checkpoint awards
 * a point and either ends the game on the last round or runs StartNewRound, which reverses the
 * track, respawns everyone and advances the round. The server keeps the scores and broadcasts each
 * one through Score_RPC.
 */
using uLink;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PingPongGameModeServer : GameModeServer {
	
	/// <summary>
	/// The PingPongGameMode on the same object, found in Awake and used for the timer, round and
	/// camera calls.
	/// </summary>
	private PingPongGameMode		gameMode;
	
	/// <summary>
	/// Stays false until the first gate trigger, so the first pass only starts the timer and scores
	/// nothing.
	/// </summary>
	private bool					firstTriggerReached;
	
	void Awake () {
		gameMode = transform.GetComponent<PingPongGameMode>();
	}

	void Start () {
		Track.manager.OnElementCreate 		+= OnElementCreate;
		Track.manager.OnElementDestroy 		+= OnElementDestroy;
		Track.gate.VehicleTriggerEnter 		+= OnVehicleTriggerEnter;
	}
	
	void OnDestroy () {
		// When Track.manager is gone, none of the three handlers is removed, including the gate
		// handler.
		if (!Track.manager) {
			return;
		}
		
		Track.manager.OnElementCreate 		-= OnElementCreate;
		Track.manager.OnElementDestroy 		-= OnElementDestroy;
		Track.gate.VehicleTriggerEnter 		-= OnVehicleTriggerEnter;
	}
	
	// - - - - - - - - - - - - - #REGION GameMode events - - - - - - - - - - - - - -
	
	#region GameMode events
	// Called by GameModeServer
	// Create Start element
	// Generate track from the start
	void Server_OnCreateScene () {
		// Button creation stays off until the first gate trigger turns it on.
		Track.manager.SetButtonCreationActive(false);
		
		Track.environment.SpawnRandomly(EnvironmentObjectType.Rock);
		Track.environment.SpawnRandomly(EnvironmentObjectType.Boost);
		
		Track.builder.CreateStart();
		TrackGenerator.GenerateTrack(Track.randomTrackGenerator.gameTrack);
	}

	void Server_OnPreparePlayersForGame () {
		gameMode.timer.RewindAndStop();
		gameMode.SetRound(1);
		
		// New vehicles spawn frozen; Server_OnStartRace clears the flag and sets every vehicle to
		// driving.
		freezeNewVehicles = true;
		avatarsSpawned = true;
		Game.playerManager.SpawnVehiclesForAllPlayers(true);
	}
	
	void Server_OnStartRace () {
		freezeNewVehicles = false;
		
		foreach (var player in Game.playerManager.players) {
			player.vehicle.SetStatus(VehicleState.Car);
		}
	}
	
	void Server_OnEndRace () {
		gameMode.timer.Pause();
	}
	
	void OnTimerFinished (Timer timer) {
		// When time runs out, the track end is built and all track buttons are turned off.
		StartCoroutine(BuildEnd());
		
		Track.manager.SetButtonCreationActive(false);
		Track.manager.SetAllButtonsActive(false);
	}
	#endregion GameMode events
	
	// - - - - - - - - - - - - - #REGION Trigger events - - - - - - - - - - - - - -
	
	#region Trigger events
	void OnVehicleTriggerEnter (Vehicle vehicle) {
		// Gate passes are ignored while the timer runs. A pass while it is stopped restarts it
		// and, after the very first pass, scores a point for the passing vehicle's player.
		if (!gameMode.timer.isRunning) {
			gameMode.timer.RewindAndStart();
			if (!firstTriggerReached) {
				firstTriggerReached = true;
			} else {
				Score(vehicle.player);
			}
			
			Track.manager.SetButtonCreationActive(true);
		}
	}
	#endregion Trigger events
	
	// - - - - - - - - - - - - - #REGION Track generation & debugging - - - - - - - - - - - - - -
	
	#region Track generation & debugging
	
	IEnumerator BuildEnd () {
		// request end element at end position
		Track.queue.RequestShapeChange(TrackShapeType.Medium);
		
		// check for growing snake end: 
		// here we are requesting medium size pieces until the end is in checked state
		bool endFound = false;
		// Each pass requests one generated piece, waits until the builder is idle and the queue is
		// empty, and then checks the end. It stops once the check returns exactly one
		// DynamicTrackRequest that is marked checked.
		while (!endFound) {
			Track.queue.RequestGenerated(0, 0, 0, 100);
			while (Track.builder.isBuilding || Track.queue.requestQueue.Count > 0) {
				yield return 0;
			}
			List<TrackRequest> checkData = Track.check.CheckGenerated(
				Track.end.transform.position, Track.end.transform.rotation,
				0,0,0,100f,
				Track.queue.currentRequestShape);
				
			if (checkData.Count == 1 && checkData[0] is DynamicTrackRequest && (checkData[0] as DynamicTrackRequest).isChecked) {
				endFound = true;
			}
			yield return 0;
		}
		
		// request final set of elements
		Track.queue.RequestGenerated(0, 0, 0, 100, new List<TrackAttachmentType>{TrackAttachmentType.EndCap,TrackAttachmentType.Checkpoint}, true);
		// The final request adds an end cap and a checkpoint, and then the queue is paused so that
		// no more pieces are generated.
		Track.queue.RequestPause();
	}
	#endregion Track generation
	
	// - - - - - - - - - - - - - #REGION Checkpoint events - - - - - - - - - - - -
	
	#region Checkpoint events
	
	void OnElementCreate (TrackElement element) {
	}
	
	void OnElementDestroy (TrackElement element) {
	}
	
	void Event_OnCheckPointTriggerEnter (CheckpointTriggerEvent evt) {
		// Checkpoints reached after the game has ended are ignored.
		if (Game.stateManager.fsm.currentState is GameStateServerEndGame) {
			return;
		}
		
		Score(evt.vehicle.player);
		// With roundCount 6, a checkpoint in round 6 ends the game, and a checkpoint in any
		// earlier round starts the next one.
		if (gameMode.round == gameMode.roundCount) {
			// end game
			Game.stateManager.fsm.SetState( typeof( GameStateServerEndGame ) );
		} else {
			StartCoroutine( StartNewRound() );
		}
	}
	
	void Score (Player scoringPlayer) {
		if (Game.stateManager.fsm.currentState is GameStateServerEndGame) {
			return;
		}
		
		// The score is raised on the server before it is broadcast, so each peer's Score shows the
		// messages for a score that is already updated.
		scoringPlayer.info.SetScore( scoringPlayer.info.score + 1 );

		uLink.NetworkViewID viewId = scoringPlayer.GetComponent<uLink.NetworkView>().viewID;
		if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected) {
			gameMode.Score( scoringPlayer );
		} else {
			GetComponent<uLink.NetworkView>().RPC( "Score_RPC", uLink.RPCMode.All, viewId );
		}
	}
	
	/// <summary>
	/// Pauses the timer, shows the overview camera for 3 seconds and reverses the track. It then
	/// respawns players frozen, advances the round, waits 2 more seconds and unfreezes everyone.
	/// </summary>
	IEnumerator StartNewRound () {
		// stop timer
		gameMode.timer.Pause();
		
		// collapse last element
		Track.manager.lastElement.RemoveAttachment(TrackAttachmentType.Checkpoint);
		
		// camera override
		gameMode.CameraShowTrack(true);
		yield return new WaitForSeconds(3f);
		
		// The direction switch comes before the respawn, so firstElement below refers to the start
		// after reversing.
		Track.manager.SwitchTrackDirection();
		// destroy all attachments in the last element
		Track.manager.lastElement.RemoveAllAttachments();
		
		Track.builder.EnableBuilder(true);
		
		// Reset to new start
		for (int i = 0; i < Game.playerManager.players.Count; i++) {
			Player player = Game.playerManager.players[i];
			if (player.vehicle is Vehicle) {
				Vehicle v = player.vehicle;
				v.GetComponent<VehicleRespawner>().CancelRespawnFreeze();
				// Player i takes spawn point i of the first element, so there must be at least as
				// many spawn points as players.
				v.GetComponent<VehicleRespawner>().Respawn(Track.manager.firstElement.spawn.spawnPoints[i].position, Track.manager.firstElement.spawn.spawnPoints[i].rotation);
				v.SetStatus(VehicleState.Freeze);
				freezeNewVehicles = true;
			}
		}
		
		gameMode.SetRound(gameMode.round + 1);
		// The height range grows with progress: round 3 of 6 scales a value from
		// Random.Range(-150, 150), whose upper bound is exclusive, by 0.5, giving -75 up to just
		// under 75.
		Track.manager.heightTarget.position = Vector3.up * Random.Range(-150, 150) * ((float)gameMode.round / (float)gameMode.roundCount);
		gameMode.CameraShowTrack(false);
		
		yield return new WaitForSeconds(2f);
		
		for (int i = 0; i < Game.playerManager.players.Count; i++) {
			Player player = Game.playerManager.players[i];
			if (player.vehicle is Vehicle) {
				Vehicle v = player.vehicle;
				v.SetStatus(VehicleState.Car);
			}
		}
		
		freezeNewVehicles = false;
	}
	#endregion Checkpoint events
}
