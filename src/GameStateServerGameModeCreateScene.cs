using UnityEngine;

public class GameStateServerGameModeCreateScene : GameStateServer
{
	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		
		// tell the new game mode to set up the game environment
		Game.gameModeManager.currentMode.server.SendMessage("Server_OnCreateScene", SendMessageOptions.DontRequireReceiver);
	}
	
	public override void Update()
	{
		base.Update();
		
		// Polled every frame until the mode reports the scene is ready.
		if (Game.gameModeManager.currentMode.server.IsReadyForStart())
		{
			fsm.SetState<GameStateServerWaitingForPlayers>();
		}
	}
}
