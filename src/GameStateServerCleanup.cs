/*
 * Server state that resets the session in a coroutine. It clears the game mode, avatars, messages,
 * chat and buffered RPCs, then waits for the scene to clear. It then restores track builder
 * defaults and clears the state machine's current state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jboy;
using uLink;

public class GameStateServerCleanup : GameStateServer
{
	public override void Start()
	{
		base.Start();
		StartCoroutine(CleanupCoroutine());
	}
	
	IEnumerator CleanupCoroutine()
	{
		Game.gameModeManager.SetGameMode(GameModeType.None);
		
		foreach (Player player in Game.playerManager.players)
		{
			if (player.vehicle != null)
				player.DestroyAvatar();
			player.msg.ClearMessages();
		}
		
		if (Game.chat)
			Game.chat.messages.Clear();
		
		if(uLink.Network.isServer)
			uLink.Network.RemoveAllRPCs();

        bool cleared = false;
        
		// ClearScene reports completion through this callback, and the loop below polls the flag
		// once per frame until it has fired.
		TrackLoadManager.ClearScene(delegate { cleared = true; }); 

        while (!cleared)
            yield return 0;

        // One extra frame passes after the scene clears, before the track manager and builder
        // settings are reset.
        yield return 0;

		Track.manager.SetButtonCreationActive(false, false);
		Track.manager.SetTrackDirection(TrackDirection.Forward);
		Track.builder.EnableBuilder(true);
		Track.manager.heightTarget.position = Vector3.zero;
		
		Game.stateManager.raceStartTime = null;

		yield return 0;
		
        // Runs last, after every reset above and one more frame.
        fsm.ClearState();
	}
}
