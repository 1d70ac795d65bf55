using UnityEngine;

/// <summary>
/// Waits for the players the game needs, then prepares it: one is enough offline and for the
/// warm-up mode, an online match waits for a second.
/// </summary>
public class GameStateServerWaitingForPlayers : GameStateServer
{
	public override void Update()
	{
		base.Update();

		int playersNeeded = 2;
		if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected || Game.gameModeManager.currentMode.type == GameModeType.WaitingForPlayers)
			playersNeeded = 1;

		if (Game.playerManager.players.Count >= playersNeeded)
		{
			fsm.SetState<GameStateServerPrepareForGame>();
		}
	}
}
