/*
 * Holds the ping-pong round settings, the current round and the overview-camera flag on every
 * peer, and shows the round, score and winner messages to local players. The server-side
 * PingPongGameModeServer drives it through SetRound, CameraShowTrack and the Score_RPC broadcast,
 * and each of these calls the RPC directly when offline. A newly connected player gets the current
 * camera flag and settings in uLink_OnPlayerConnected. Once the state manager reports the end-game
 * state, each local player sees a tie, win or winner-name message.
 */
using UnityEngine;

public class PingPongGameMode : GameMode {
	
	internal int 		roundTime 	= 30;	// value gets set from PingPongSettingsUI
	internal int 		roundCount 	= 6;	// value gets set from PingPongSettingsUI
	internal int		round 		= 0;
	
	private bool		showTrack;
	
	/// <summary>
	/// The overview flag travels by a plain RPC to all, not a buffered one, so this callback
	/// resends it and the round settings to the joining player alone.
	/// </summary>
	void uLink_OnPlayerConnected( uLink.NetworkPlayer player ) {
		networkView.RPC ("CameraShowTrack_RPC", player, showTrack);
		networkView.RPC("UpdateSettings_RPC", player, roundCount, roundTime);
	}
	
	void Awake () {
		// Names the server-side component type that pairs with this mode.
		serverClass = typeof(PingPongGameModeServer);
	}
	
	void Start () {
		// Copies the field defaults into the timer so timer.startTime matches roundTime even if no
		// settings RPC ever arrives.
		UpdateSettings_Local(roundCount, roundTime);
		Game.stateManager.OnServerEvent += OnServerEvent;
	}
	
	void OnDestroy () {
		// The check skips unsubscribing when the state manager is already gone, as can happen
		// during scene teardown.
		if (Game.stateManager) {
			Game.stateManager.OnServerEvent -= OnServerEvent;
		}
	}
	
	void Update () {
		foreach (Player player in Game.playerManager.localPlayers) {
			// Points each local player's compass at the last spawned target every frame.
			player.gameModeCompassTarget = lastSpawnedTarget;
		}
		
		// Global Timer source whenever timer is running
		if (timer.isRunning) {
			timerSource = TimerSource.Global;
		} else {
			timerSource = TimerSource.None;
		}
	}
	
	void OnServerEvent (StateEvent evt) {
		// Display winner if server stops game
		if (evt.type == StateEventType.StateChange && evt.content.Equals( typeof(GameStateServerEndGame).ToString() )) {
			var ranking = Game.playerManager.GetRanking();
			
			foreach (var player in Game.playerManager.localPlayers) {
				// The tie test comes first, so with top scores 3 and 3 every local player sees the
				// tie message, while with 4 and 3 only the leader sees the win message.
				if (ranking.Count >= 2 && ranking[0].info.score == ranking[1].info.score) {
					player.msg.ShowMessage(Localization.Get("gamemode/default/tie"), 5.0f);
				} else if (player == ranking[0]) {
					player.msg.ShowMessage(Localization.Get("gamemode/default/you_win"), 5.0f);
				} else if (uLink.Network.peerType != uLink.NetworkPeerType.Disconnected) {
					string winText = Localization.Get("gamemode/default/player_wins?name");
					player.msg.ShowMessage(string.Format(winText, ranking[0].info.nickname), 5.0f);
				}
			}
		}
	}
	
	public override float GetProgress () {
		// Round 3 of 6 gives 0.5; with roundCount 0 the float division yields infinity or NaN
		// instead of throwing.
		return (float)round / (float)roundCount;
	}
	
	public override float GetMaxScore () {
		return -1;
	}
	
	#region Network
	
	[RPC]
	void UpdateSettings_RPC(int roundCount, int roundTime, uLink.NetworkMessageInfo info) {
		// if admin and sent from server, apply settings!
		if (uLink.Network.isServer) {
			// On the server a request is applied only when an admin is set and that admin sent it;
			// a client applies whatever it receives.
			if (Game.network.adminOnServer != info.sender || Game.network.adminOnServer == null) {
				Debug.Log(Console.Format(ConsoleMessageType.Game, "Admin permissions needed to do update settings... aborting."));
				return;
			}
		}
		
		UpdateSettings_Local(roundCount, roundTime);
	}
	
	public void UpdateSettings_Local(int roundCount, int roundTime) {
		this.roundCount = roundCount;
		this.roundTime	= roundTime;
		// Setting timer.startTime makes the next rewind of the timer count from the new round
		// time.
		timer.startTime = roundTime;
	}
	
	[RPC]
	void Score_RPC (uLink.NetworkViewID viewId) {
		// Looks up the scoring player from the network view id on this peer, then shows the local
		// messages.
		Score( uLink.NetworkView.Find(viewId).GetComponent<Player>() );
	}
	
	#endregion Network
	
	#region Game Logic	
	
	public void Score (Player scoringPlayer) {
		Debug.Log(Console.Format(ConsoleMessageType.Game, "Player " + scoringPlayer.info.nickname + " scores: " + scoringPlayer.info.score));
		
		// player information
		foreach (var player in Game.playerManager.localPlayers) {
			if (player == scoringPlayer) {
				player.msg.ShowMessage(Localization.Get("gamemode/default/you_score"), 3.0f);
			} else if (uLink.Network.peerType != uLink.NetworkPeerType.Disconnected) {
				string scoreText = Localization.Get("gamemode/default/player_scores?name");
				player.msg.ShowMessage(string.Format(scoreText, scoringPlayer.info.nickname), 3.0f);
			}
			
			// The clip is played once for each local player, inside the loop.
			gameObject.PlayClip(Display.sound.score);
		}
	}
	
	public void SetRound (int newRound) {
		if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected) {
			SetRound_RPC(newRound);
		} else {
			// AllBuffered replays the latest round to players who connect later.
			networkView.RPC("SetRound_RPC", uLink.RPCMode.AllBuffered, newRound);
		}
	}
	
	[RPC]
	public void SetRound_RPC (int newRound) {
		round = newRound;
		Debug.Log(Console.Format(ConsoleMessageType.Game, "Round " + round));
		foreach (var player in Game.playerManager.localPlayers) {
			// With roundCount 6, round 1 shows nothing, rounds 2 to 5 show "n of 6" and round 6
			// shows the last-round message.
			if (newRound == roundCount) {
				player.msg.ShowMessage(Localization.Get("gamemode/default/last_round"), 3.0f);
			}
			else if (newRound != 1) {
				player.msg.ShowMessage(string.Format(Localization.Get("gamemode/default/round?thisround&roundcount"), round, roundCount), 3.0f);
			}
		}
	}
	
	public void CameraShowTrack (bool showTrack) {
		if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected) {
			CameraShowTrack_RPC(showTrack);
		} else {
			networkView.RPC ("CameraShowTrack_RPC", uLink.RPCMode.All, showTrack);
		}
	}
	
	[RPC]
	void CameraShowTrack_RPC (bool showTrack) {
		// Stored so uLink_OnPlayerConnected can send the current value to players who join later.
		this.showTrack = showTrack;
		
		foreach (Player player in Game.playerManager.localPlayers) {
			if (showTrack) {
				// Switches each local player's vehicle camera to the overview settings, or back to
				// its normal settings.
				player.vehicle.gameObject.GetComponent<VehicleCamera>().OverrideSettings( Display.cameraManager.cameraSettingsOverview );
			} else {
				player.vehicle.gameObject.GetComponent<VehicleCamera>().ClearOverride();
			}
		}
	}
	
	#endregion Game Logic
}
