/*
 * Holds the snake-mode settings and round fields on every peer and shows the tie or winner message
 * when the end-game state arrives. Progress is the time elapsed since Start measured against 300
 * seconds. Settings arrive through an admin-checked RPC that also sets the timer's start time.
 * Score_RPC resolves the scoring player's network view on this peer and hands that player to
 * Score.
 */
using UnityEngine;

public class SnakeGameMode : GameMode {
	
	internal int 		roundTime 	= 5;	// value gets set from PingPongSettingsUI
	internal int 		roundCount 	= 3;	// value gets set from PingPongSettingsUI
	internal int		round 		= 0;
	
	private float		startTime;
	
	void Awake () {
		// Names SnakeGameModeServer as the server-side component for this mode.
		serverClass = typeof(SnakeGameModeServer);
	}
	
	void Start () {
		startTime = Time.time;
		Game.stateManager.OnServerEvent += OnServerEvent;
	}
	
	void OnDestroy () {
		if (Game.stateManager) {
			Game.stateManager.OnServerEvent -= OnServerEvent;
		}
	}
	
	public override float GetProgress () {
		// Grows by 1 every 300 seconds and is not clamped.
		return (Time.time - startTime) / 300f;
	}
	
	void OnServerEvent (StateEvent evt) {
		// Display winner if server stops game
		if (evt.type == StateEventType.StateChange && evt.content.Equals( typeof(GameStateServerEndGame).ToString() )) {
			var ranking = Game.playerManager.GetRanking();
			
			foreach (var player in Game.playerManager.localPlayers) {
				// Equal top scores give every local player the tie message; otherwise the leader
				// sees the win message and, when online, the others see the winner's name.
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
	
	#region Network
	
	[RPC]
	void UpdateSettings_RPC(int roundCount, int roundTime, uLink.NetworkMessageInfo info) {
		// if admin and sent from server, apply settings!
		if (uLink.Network.isServer) {
			// On the server, settings are applied only when an admin is set and that admin is the
			// sender.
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
		// Copies roundTime into the timer so the next rewind uses it.
		timer.startTime = roundTime;
	}
	
	[RPC]
	public void Score_RPC (uLink.NetworkViewID scoringPlayerId) {
		// Turns the network view id into this peer's Player component.
		Score( uLink.NetworkView.Find(scoringPlayerId).GetComponent<Player>() );
	}
	#endregion Network
	
	#region Game Logic	
	
	public void Score (Player scoringPlayer) {
		foreach (var player in Game.playerManager.localPlayers) {
			if (player == scoringPlayer) {
				continue;
			}
		}
	}
	#endregion Game Logic
}
