/*
 * Runs snake mode on the server. It builds the scene, starts the timer and track-button creation
 * at race start, and awards a point for every gate pass; a score of 50 or more ends the game.
 * Every frame UpdateLength trims the track from the back, keeping only a short tail behind the
 * newest element and any element a player is still driving on.
 */
using uLink;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SnakeGameModeServer : GameModeServer {
	
	
	private SnakeGameMode 		gameMode;
	
	private	GameObject			snakeHead;
	private Player				lastLeadingPlayer;
	
	/// <summary>
	/// trackLength plus addBoostLength, 4 by default, is how many elements from the end always
	/// survive trimming.
	/// </summary>
	private int					trackLength = 3;
	private int					addBoostLength = 1;
	
	public ArrayList			boostsSnakeTail{get;set;}

	void Awake () {
		gameMode = transform.GetComponent<SnakeGameMode>();
		
		// Subscriptions happen in Awake. OnDestroy guards only the gate handler against a missing
		// gate.
		Track.gate.VehicleTriggerEnter 		+= OnVehicleTriggerGate;
		Track.manager.OnElementCreate 		+= OnElementCreate;
		
		boostsSnakeTail = new ArrayList();
	}
	
	void OnDestroy () {
		if (Track.gate) {
			Track.gate.VehicleTriggerEnter 		-= OnVehicleTriggerGate;
		}
		Track.manager.OnElementCreate 		-= OnElementCreate;
	}
	
	void Update () {
		UpdateLength();
	}
	
	// - - - - - - - - - - - - - #REGION GameMode events - - - - - - - - - - - - - -
	#region GameMode events
	// Called by GameModeServer
	// Create Start element
	// Generate track from the start
	void Server_OnCreateScene () {
		Track.manager.SetButtonCreationActive(false);
		
		Track.environment.SpawnRandomly(EnvironmentObjectType.Rock);
		
		Track.builder.CreateStart();
		TrackGenerator.GenerateTrack(Track.randomTrackGenerator.gameTrack);
	}
	
	void Server_OnPreparePlayersForGame () {
		gameMode.timer.RewindAndStop();
		freezeNewVehicles = true;
		avatarsSpawned = true;
		Game.playerManager.SpawnVehiclesForAllPlayers(true);
	}
	
	void Server_OnStartRace () {
		gameMode.timer.Resume();
		freezeNewVehicles = false;
		
		foreach (var player in Game.playerManager.players) {
			player.vehicle.SetStatus(VehicleState.Car);
		}
		Track.manager.SetButtonCreationActive(true);
	}
	
	void UpdateLength() {
		if (Track.manager.trackElements.Count > 0) {
			// Collects the elements that must survive: each element a player's wheels are on, the
			// newest gapless element before the last, and the element 4 places from the end.
			List<TrackElement> keepElements = new List<TrackElement>();
			
			for (int i = 0; i < Game.playerManager.players.Count; i++) {
				Player p = Game.playerManager.players[i];
				if (!p.vehicle)
					continue;
				TrackElement elem = p.vehicle.gameObject.GetComponent<VehicleWheelController>().currentLevelElement;
				if (elem) {
					keepElements.Add(elem);
				}
			}
			
			// find last element without gaps for keeping:
			for (int i = Track.manager.trackElements.Count-2; i >= 0; i--) {
				if (Track.manager.trackElements[i].trackData is TrackElementGeneratedData 
					&& (Track.manager.trackElements[i].trackData as TrackElementGeneratedData).startShape != TrackShapeType.Gap
					&& (Track.manager.trackElements[i].trackData as TrackElementGeneratedData).endShape != TrackShapeType.Gap) 
				{
					keepElements.Add(Track.manager.trackElements[i]);
					break;
				}
			}
			
			// With 10 elements, minIndex is 10 - 4 = 6; with 3 elements it becomes -1 and is
			// clamped to 0.
			int minIndex = Track.manager.trackElements.Count - (trackLength + addBoostLength);
			minIndex = Mathf.Max(minIndex, 0);
			keepElements.Add(Track.manager.trackElements[minIndex]);
			
			// Sorting by position in the track list makes keepElements[0] the earliest element
			// that must survive.
			keepElements.Sort( (TrackElement x, TrackElement y) => {
				return Track.manager.trackElements.IndexOf(x).CompareTo(Track.manager.trackElements.IndexOf(y));
			});
			
			
			TrackElement keepingElem = keepElements[0];
			
			int destroyFrom = Track.manager.trackElements.IndexOf(keepingElem);
			
			// Each element before the earliest kept one, taken from the live list as
			// trackElements[i], is passed to DestroyElement.
			for (int i = 0; i < destroyFrom; i++) {
				Track.manager.DestroyElement(Track.manager.trackElements[i]);
			}
			
			// Compares the element count against destroyFrom + trackLength. With destroyFrom 6 and
			// 10 elements, 10 > 9, so the element at destroyFrom gets the snake boost.
			if (Track.manager.trackElements.Count > destroyFrom + trackLength) {
				Track.manager.trackElements[destroyFrom].BlackSnakeBoost(true);
			}
		}
	}
	
	void Server_OnEndRace () {
		gameMode.timer.Pause();
	}
	
	void Server_CleanupBeforeDestroy () {
		
	}
	
	#endregion GameMode events
	
	
	// - - - - - - - - - - - - - #REGION Trigger events - - - - - - - - - - - - - -
	
	#region Trigger events
	
	void OnVehicleTriggerGate (Vehicle vehicle) {
		PlayerScore(vehicle.player);
	}
	
	#endregion Trigger events
	
	// - - - - - - - - - - - - - #REGION Track generation & debugging - - - - - - - - - - - -
	#region Track generation & debugging
	
	void OnElementCreate (TrackElement trackElement) {
	}
	
	#endregion Track generation
	
	// - - - - - - - - - - - - - #REGION Checkpoint events - - - - - - - - - - - -
	#region Checkpoint events
	
	void EndGame () {
		Game.stateManager.fsm.SetState( typeof( GameStateServerEndGame ) );
	}
	
	void PlayerScore (Player scoringPlayer) {
		if (Game.stateManager.fsm.currentState is GameStateServerEndGame) {
			return;
		}
		
		scoringPlayer.info.SetScore( scoringPlayer.info.score + 1 );
		
		// The end-game state is set before the score broadcast, so the final point is still
		// announced.
		if (scoringPlayer.info.score >= 50) {
			print( "SPIELENDE" );
			EndGame();
		}

		uLink.NetworkViewID viewId = scoringPlayer.GetComponent<uLink.NetworkView>().viewID;
		if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected) {
			gameMode.Score( scoringPlayer );
		} else {
			GetComponent<uLink.NetworkView>().RPC( "Score_RPC", uLink.RPCMode.All, viewId );
		}
	}
	#endregion Checkpoint events
}
