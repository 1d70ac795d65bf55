/*
 * Server end-of-game state that restarts with the same game mode once it has been active for more
 * than restartTime (10) seconds.
 */
using UnityEngine;

public class GameStateServerEndGame : GameStateServer
{
	private float restartTime = 10;

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();
		
		if (fsm.stateTime > restartTime)
		{
			Game.stateManager.CleanupAndStart_KeepGameMode(null);
		}
	}
}
