/*
 * Transitional state that turns a menu choice into a running game. Other states switch here and
 * start one of its coroutines on the returned instance: each shows a loading text and usually
 * cleans up game state first. Practice, local, tutorial and splitscreen starts spawn players and
 * enter GUIState_RaceEntered directly, while LAN hosting, direct connects and online joins wait
 * for the network callbacks subscribed on entry. A lobby join stores the chosen game mode so it
 * can be sent to the server once connected, and a failed connect offers a retry using the last
 * host and port.
 */
using System.Collections;
using System.Collections.Generic;

public class GUIState_MenuEnterRace : GUIState
{
	GameModeType setGameModeAfterConnect;
	string lastConnectHost;
	int lastConnectPort;
	
	public override void OnEnterState(ObjectFSMState previousState)
	{
		base.OnEnterState(previousState);
		// A mode asked for by an earlier online join is not sent to the next server.
		setGameModeAfterConnect = GameModeType.None;
		
		// Subscribed only while this state is active, so network results arriving after the player
		// has left are not acted on here.
		Game.network.OnServerInitialized += OnServerInitialized;
		Game.network.OnConnectedToServer += OnConnectedToServer;
		Game.network.OnFailedToConnect += OnFailedToConnect;
	}
	
	public override void OnExitState(ObjectFSMState nextState)
	{
		base.OnExitState(nextState);
		
		Game.network.OnServerInitialized -= OnServerInitialized;
		Game.network.OnConnectedToServer -= OnConnectedToServer;
		Game.network.OnFailedToConnect -= OnFailedToConnect;
	}
	
	/// <summary>
	/// One player object is spawned per joined device; an empty list still enters
	/// GUIState_RaceEntered with no local players.
	/// </summary>
	public IEnumerator StartSplitscreenGame_Coroutine(List<InputDevice> joinedDevices)
	{
		Display.gui.SetLoading(true, "menuenterrace/startsplitscreen/loading");
		yield return StartCoroutine(Game.stateManager.CleanupAndStart_Coroutine());
		foreach(InputDevice dev in joinedDevices)
		{
			Game.playerManager.SpawnPlayerObject(dev);
		}
		fsm.SetState<GUIState_RaceEntered>();
	}
	
	public IEnumerator StartLan_Coroutine()
	{
		Display.gui.SetLoading(true, "menuenterrace/startlan/loading");
		yield return StartCoroutine(Game.stateManager.CleanupAndStart_Coroutine());
		Game.network.StartServer();
		
		// The GUI->Race change is performed after the server has been started (OnServerInitialized)
	}
	
	/// <summary>
	/// Asks the lobby for a game of this mode and reacts through the request callbacks rather than
	/// waiting here.
	/// </summary>
	public IEnumerator JoinOnline(GameModeType gameModeType)
	{
		Display.gui.SetLoading(true, "menuenterrace/joinonline/loading");
		yield return StartCoroutine(Game.stateManager.CleanupAndActivateClientMode_Coroutine());
		
		var request = LobbyClient.instanceManager.RequestGame(gameModeType);
		
		request.OnFailed += (error) => {
			var dialog = Display.gui.ShowTwoOptionsDialog();
			dialog.infoText.stringId = "menuenterrace/joinonline/failed_dialog/text";
			dialog.button1Text.stringId = "menuenterrace/joinonline/failed_dialog/retry_button";
			dialog.button2Text.stringId = "menuenterrace/joinonline/failed_dialog/cancel_button";
			dialog.OnButton1Pressed += () => {
				// Retry reruns the whole join, including the client-mode cleanup, with the same
				// game mode.
				StartCoroutine(JoinOnline(gameModeType));
			};
			dialog.OnButton2Pressed += () => {
				fsm.SetState<GUIState_MenuPlay>();
			};
		};
		
		request.OnSuccess += (address) => {
			// Recorded before connecting so OnConnectedToServer can tell the server which mode was
			// requested.
			setGameModeAfterConnect = gameModeType;
			StartCoroutine(Connect_Coroutine(address));
		};
		
		// The GUI->Race change is performed after the connection to the server is established (OnConnectedToServer)
	}
	
	/// <summary>
	/// Skips cleanup and spawns at once; yield break only makes this a coroutine so callers can
	/// start it like the others.
	/// </summary>
	public IEnumerator StartPractice_Coroutine()
	{
		Display.gui.SetLoading(true, "menuenterrace/startpractice/loading");
		Game.playerManager.SpawnPlayerObject(null);
		fsm.SetState<GUIState_RaceEntered>();
		yield break;
	}
	
	public IEnumerator StartLocal_Coroutine()
	{
		Display.gui.SetLoading(true, "menuenterrace/startlocal/loading");
		yield return StartCoroutine(Game.stateManager.CleanupAndStart_Coroutine());
		Game.playerManager.SpawnPlayerObject(null);
		Game.gameModeManager.SetGameMode(GameModeType.Free);
		fsm.SetState<GUIState_RaceEntered>();
	}
	
	public IEnumerator StartTutorial_Coroutine(TutorialType tutorialType)
	{
		Display.gui.SetLoading(true, "menuenterrace/starttutorial/loading");
		yield return StartCoroutine(Game.stateManager.CleanupAndStart_Coroutine());
		Game.playerManager.SpawnPlayerObject(null);
		Game.gameModeManager.SetGameMode(GameModeType.Tutorial);
		(Game.gameModeManager.currentMode as TutorialGameMode).tutorialType = tutorialType;
		fsm.SetState<GUIState_RaceEntered>();
	}
	
	public IEnumerator Connect_Coroutine(string addressWithPort)
	{
		string host;
		int port;
		NetworkUtils.GetHostAndPortFromAddress(addressWithPort, out host, out port);
		
		// Returns the enumerator of the host and port overload rather than yielding, so the
		// caller's StartCoroutine runs that overload's steps directly.
		return Connect_Coroutine(host, port);
	}
	
	public IEnumerator Connect_Coroutine(string host, int port)
	{
		Display.gui.SetLoading(true, "menuenterrace/connect/loading:host:port", host, port.ToString());
		
		// Kept so the failed-connect dialog can retry the same endpoint.
		lastConnectHost = host;
		lastConnectPort = port;
		
		yield return StartCoroutine(Game.stateManager.CleanupAndActivateClientMode_Coroutine());
		
		Game.network.Connect(host, port);
		
		// The GUI->Race change is performed after the server has connected (OnConnectedToServer)
	}
	
	void OnConnectedToServer()
	{
		if(setGameModeAfterConnect != GameModeType.None)
		{
			// Sent only for lobby joins; direct connects leave the field at None and the server
			// keeps its own mode.
			Game.gameModeManager.networkView.RPC<GameModeType>("SetInitialGamemode_RPC", uLink.RPCMode.Server, setGameModeAfterConnect);
		}
		fsm.SetState<GUIState_RaceEntered>();
	}
	
	void OnFailedToConnect()
	{
		var dialog = Display.gui.ShowTwoOptionsDialog();
		dialog.infoText.stringId = "menuenterrace/connect/failed_dialog/text";
		dialog.button1Text.stringId = "menuenterrace/connect/failed_dialog/retry_button";
		dialog.button2Text.stringId = "menuenterrace/connect/failed_dialog/cancel_button";
		dialog.OnButton1Pressed += () => {
			StartCoroutine(Connect_Coroutine(lastConnectHost, lastConnectPort));
		};
		dialog.OnButton2Pressed += () => {
			fsm.SetState<GUIState_MenuPlay>();
		};
	}
	
	void OnServerInitialized()
	{
        // Runs after the LAN server is up, so the race GUI opens on a started game.
        Game.stateManager.CleanupAndStart();
		fsm.SetState<GUIState_RaceEntered>();
	}
}
