/*
 * Server race state that messages the current mode with Server_OnStartRace on entry and
 * Server_OnEndRace on exit; the mode need not handle either.
 */
using UnityEngine;
using Jboy;

public class GameStateServerRace : GameStateServer
{
	public override void Enter(FSMState previousState)
	{
		base.Enter(previousState);
		
		Game.gameModeManager.currentMode.SendMessage("Server_OnStartRace", SendMessageOptions.DontRequireReceiver);
	}
	
	public override void Exit(FSMState nextState)
	{
		base.Exit(nextState);

		Game.gameModeManager.currentMode.SendMessage("Server_OnEndRace", SendMessageOptions.DontRequireReceiver);
	}
}
