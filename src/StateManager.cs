/*
 * Drives the game's top-level state machine. Every transition to the menu, client, editor or
 * server start first runs a cleanup that enters GameStateServerCleanup and waits until no game
 * state is running. Each public transition stops pending coroutines, so the latest request wins,
 * and it is ignored once quitting has begun. The server broadcasts state events as buffered RPCs,
 * and these also track whether the countdown has started.
 */
using UnityEngine;
using System;
using System.Collections;

[RequireComponent(typeof(uLink.NetworkView), typeof(FSM))]
public class StateManager : uLink.MonoBehaviour {
	
	public event Action OnRaceStartTimeUpdated;
	public event Action<StateEvent> OnServerEvent;

    /// <summary>
    /// Assigning through raceStartTime raises OnRaceStartTimeUpdated, including when the value is
    /// set to null.
    /// </summary>
    private DateTime? _raceStartTime = null;

    public DateTime? raceStartTime
    {
        get { return _raceStartTime; }
        set
        {
            _raceStartTime = value;
            if (OnRaceStartTimeUpdated != null)
                OnRaceStartTimeUpdated();
        }
    }

	
	string startupName = string.Empty;
	/// <summary>
	/// Once set, all later transition requests are ignored, so nothing can interrupt the quit
	/// sequence.
	/// </summary>
	bool isQuitting = false;
	

	
	public bool IsGameRunning {
		get {
			// No state counts as not running.
			if (!fsm.currentState)
				return false;
			
			if (fsm.currentState is GameStateServer || fsm.currentState is GameStateClient)
				return true;
			
			return false;
		}
	}

    public bool IsInEditorMode
    {
        get
        {
            if (!fsm.currentState)
                return false;

            if (fsm.currentState is GameStateEditor)
                return true;

            return false;
        }
    }
	
	public bool HasCountdownStarted { get; private set; }
	public FSM fsm { get; private set; }
	
	/// <summary>
	/// Optionally starts a LAN server, waits each frame until the peer type reports Server, and
	/// then waits for a game mode.
	/// </summary>
	IEnumerator Start() {
		fsm = GetComponent<FSM>();
		startupName = name;
		
		if (GameConfig.autostartLanServer) {
			Game.network.StartServer();
			while (uLink.Network.peerType != uLink.NetworkPeerType.Server)
				yield return 0;
			
			fsm.SetState<GameStateServerWaitingForGameMode>();
		} else if (!StartupOptions.batchmode) {
		}
	}
	
	void Update() {
		// In the editor, the object name shows the current state to help debugging.
		if (Application.isEditor) {
			if (fsm.currentState != null)
				name = startupName + " (" + fsm.currentState.GetType().Name + ")";
			else
				name = startupName + " (not running)";
		}
	}
	
	public void CleanupAndActivateClientMode() {
		if (isQuitting)
			return;
		
		// Cancels any transition still in progress so that two sequences never run at once.
		StopAllCoroutines();
		
		StartCoroutine(CleanupAndActivateClientMode_Coroutine());
	}
	
	public IEnumerator CleanupAndActivateClientMode_Coroutine() {
		return CleanupAndChangeState_Coroutine<GameStateClient>();
	}
	
	public void CleanupAndActivateEditorMode(System.Action callback = null) {
		if (isQuitting)
			return;

        StopAllCoroutines();
        StartCoroutine(CleanupAndChangeState_Coroutine<GameStateEditor>(callback));
	}
   
    public void CleanupAndMenu() {
		if (isQuitting)
			return;
		
        // Disconnect current server
        Game.network.Disconnect();
        // Tears down both a client connection and a hosted server, because either may be active.
        Game.network.ServerShutdown(); // If we were hosting

        Game.playerManager.CleanupAndDestroyAllPlayerObjects();

        // Resets the static flag so that the next server start begins waiting for players again.
        GameStateServerWaitingForGameMode.waitingForPlayersStateWasSet = false;
        StopAllCoroutines();
		StartCoroutine(CleanupAndChangeState_Coroutine<GameStateMenu>());
	}
	
	public void CleanupAndQuit() {
		isQuitting = true;
		StopAllCoroutines();
		
		StartCoroutine(CleanupAndQuit_Coroutine());
	}
	
	IEnumerator CleanupAndQuit_Coroutine() {
		// Waits one frame before teardown.
		yield return 0;
		
		Game.network.Disconnect();
		Game.network.ServerShutdown();
		
		Game.playerManager.CleanupAndDestroyAllPlayerObjects();
		
		yield return StartCoroutine(Cleanup_Coroutine());
		
		// Quits only after cleanup has finished.
		Application.Quit();
	}
	
	[RPC]
	void CleanupAndStart_RPC(uLink.NetworkMessageInfo info) {
		// Only the server's admin may restart the game remotely.
		if (Game.network.adminOnServer == info.sender) {
			CleanupAndStart();
		} else {
			Debug.Log (Console.Format(
                    ConsoleMessageType.StateMgr, 
                    "Admin permissions needed to start game... aborting."
            ));
		}
	}
	
	public void CleanupAndStart(System.Action callback = null) {
		if (isQuitting)
			return;
		
		StopAllCoroutines();
		
		StartCoroutine(CleanupAndStart_Coroutine(callback));

	}
	
	public IEnumerator CleanupAndStart_Coroutine(System.Action callback = null) {
		yield return StartCoroutine(CleanupAndChangeState_Coroutine<GameStateServerWaitingForGameMode>());

		if (callback != null)
			callback();
	}
	
	[RPC]
	void CleanupAndStart_KeepGameMode_RPC(uLink.NetworkMessageInfo info) {
		if (Game.network.adminOnServer == info.sender) {
			CleanupAndStart_KeepGameMode();
		} else {
			Debug.Log (Console.Format(
                    ConsoleMessageType.StateMgr, 
                    "Admin permissions needed to restart game... aborting."
            ));
		}
	}
	
	public void CleanupAndStart_KeepGameMode(System.Action callback = null) {
		if (isQuitting)
			return;
		
		StopAllCoroutines();
		
		StartCoroutine(CleanupAndStart_KeepGameMode_Coroutine(callback));
	}
	
	/// <summary>
	/// The mode type is read before cleanup, and this throws if no mode is set. After the server
	/// waiting state is entered, the same mode is set again, and then the callback runs.
	/// </summary>
	public IEnumerator CleanupAndStart_KeepGameMode_Coroutine(System.Action callback = null) {
		GameModeType oldGameMode;
		if (Game.gameModeManager.currentMode)
			oldGameMode = Game.gameModeManager.currentMode.type;
		else
			throw new UnityException("Can't keep game mode because it is not set.");
			
		yield return StartCoroutine(CleanupAndChangeState_Coroutine<GameStateServerWaitingForGameMode>());

		Game.gameModeManager.SetGameMode(oldGameMode);

		if (callback != null)
			callback();
	}
	
	public void Cleanup() {
		StartCoroutine(Cleanup_Coroutine());
	}
	
	public IEnumerator Cleanup_Coroutine(bool force = false) {
		// Does nothing when no state is set, unless force is true.
		if (fsm.currentState == null && !force)
			yield break;

		// Waits for any connection attempt to end before tearing the state down.
		while (uLink.Network.status == uLink.NetworkStatus.Connecting)
			yield return 0;

		Debug.Log(Console.Format(ConsoleMessageType.StateMgr, "Cleaning up game state & game mode..."));
		fsm.SetState<GameStateServerCleanup>();
		
		// Wait until game ended clean
		while (IsGameRunning){
			yield return 0;
		}
		
		Debug.Log(Console.Format(ConsoleMessageType.StateMgr, "Cleaned up..."));
	}
	
	IEnumerator CleanupAndChangeState_Coroutine<T>(System.Action callback = null) where T : FSMState {
		// If State is already set, abort!
		if (fsm.currentState && fsm.currentState.GetType() == typeof(T))
			yield break;
	
		yield return StartCoroutine(Cleanup_Coroutine());

		fsm.SetState<T>();

		if (callback != null)
			callback();
	}
	
	public void SendServerEvent(StateEvent evt) {
		// On the server the event goes to every peer and is buffered for peers that join later.
		// Anywhere else it is only handled locally.
		if (uLink.Network.peerType == uLink.NetworkPeerType.Server)
            networkView.RPC("SendServerEvent_RPC", uLink.RPCMode.AllBuffered, (int)evt.type, evt.content);
		else
			SendServerEvent_RPC((int)evt.type, evt.content);
	}
	
	[RPC]
	public void SendServerEvent_RPC(int eventType, string content) {
		StateEvent evt = new StateEvent((StateEventType)eventType, content);

		// Directly check for countdown state
		if (evt.type == StateEventType.StateChange && evt.content.Equals(typeof(GameStateServerRaceCountdown).ToString()))
			HasCountdownStarted = true;

		// Directly check for cleanup state
		if (evt.type == StateEventType.StateChange && evt.content.Equals(typeof(GameStateServerCleanup).ToString()))
			HasCountdownStarted = false;

		string content_string = string.Empty;

		if (evt.content != null)
			content_string = " - " + evt.content.ToString();

		Debug.Log (Console.Format(
                ConsoleMessageType.StateMgr, 
                "Server Event: " + evt.type.ToString() + content_string
        ));

		if (OnServerEvent != null)
			OnServerEvent(evt);
	}
}
