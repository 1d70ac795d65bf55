/*
 * Server state that gets a game mode chosen and configured before the scene is built. On a server,
 * Update forces WaitingForPlayers mode while the static flag is unset. After that it asks the
 * current admin once for settings or a mode, and asks again after the admin changes; otherwise it
 * applies any configured initial mode. Offline, Start initialises the current mode or requests one
 * directly. When a mode initialises without needing settings, or its settings arrive, the state
 * moves on to scene creation.
 */
using UnityEngine;
using Jboy;
using uLink;

public class GameStateServerWaitingForGameMode : GameStateServer
{
	/// <summary>
	/// The admin last asked; null means the current admin has not been asked yet, so the next
	/// server Update sends a request.
	/// </summary>
	private uLink.NetworkPlayer? activeNetworkAdmin;

	/// <summary>
	/// Static, so all instances of this state share it and this class never resets it; set once the
	/// forced WaitingForPlayers mode has been applied.
	/// </summary>
	public static bool waitingForPlayersStateWasSet = false;

	public override void Enter(FSMState previousState)
	{
		base.Enter(previousState);
		
		Game.network.OnAdminChanged_Server += OnAdminChanged;
		Game.gameModeManager.OnInitGameMode += OnInitGameMode;
		Game.gameModeManager.OnSettingsReady += OnSettingsReady;
	}
	
	public override void Exit(FSMState nextState)
	{
		base.Exit(nextState);
		
		Game.network.OnAdminChanged_Server -= OnAdminChanged;
		Game.gameModeManager.OnInitGameMode -= OnInitGameMode;
		Game.gameModeManager.OnSettingsReady -= OnSettingsReady;
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();

		// Offline there are no admin RPCs, so the current mode is initialised here, or a mode
		// change is requested locally.
		if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
		{
			if (Game.gameModeManager.currentMode)
			{
				OnInitGameMode(Game.gameModeManager.currentMode);
			}
			else
			{
				Game.gameModeManager.ServerRequestGameModeChange_RPC();
			}
		}
	}
	
	public override void Update()
	{
		base.Update();

		if (uLink.Network.isServer)
		{
			if (!waitingForPlayersStateWasSet)
			{
				Game.gameModeManager.SetGameMode(GameModeType.WaitingForPlayers);	// forced to run WaitingForPlayersMode
                waitingForPlayersStateWasSet = true;
			}
			else
			{
				// Recording the asked admin stops a resend every frame until OnAdminChanged clears
				// it. If a mode already exists, only its settings are requested; otherwise a mode
				// must be picked first.
				if (activeNetworkAdmin == null && Game.network.adminOnServer != null)
				{
					if(Game.gameModeManager.currentMode)
					{
		                Debug.Log(Console.Format(ConsoleMessageType.StateMgr, "Request settings from admin"));
		                Game.gameModeManager.networkView.RPC("ServerRequestSettings_RPC", Game.network.adminOnServer.Value);
		                activeNetworkAdmin = Game.network.adminOnServer;
					}
					else
					{
						Debug.Log(Console.Format(ConsoleMessageType.StateMgr, "Request game mode from admin"));
						Game.gameModeManager.networkView.RPC("ServerRequestGameModeChange_RPC", Game.network.adminOnServer.Value);
						activeNetworkAdmin = Game.network.adminOnServer;
					}
				}
				else if (Game.gameModeManager.initialGameMode != GameModeType.None)
				{
					// Reached when there is no admin or the admin was already asked; applies the
					// initial mode on every such frame unless it is None.
					Game.gameModeManager.SetGameMode(Game.gameModeManager.initialGameMode);
				}
			}
		}
	}

	/// <summary>
	/// Clearing the record makes the next server Update send a fresh request to the new admin.
	/// </summary>
	private void OnAdminChanged()
	{
		activeNetworkAdmin = null;
	}

	private void OnInitGameMode(GameMode gameMode)
	{
		// Modes without a settings GUI, and test scenes, skip straight to scene creation.
		// Otherwise settings are requested locally when offline, or by RPC to the admin once an
		// admin has been asked.
		if (!Game.gameModeManager.currentMode.HasSettingsGUI || TestScene.isTest)
		{
			fsm.SetState<GameStateServerGameModeCreateScene>();
		}
		else if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
		{
			// offline, we can request the RPC directly
			Game.gameModeManager.ServerRequestSettings_RPC();
		}
		else if (activeNetworkAdmin != null)
		{
			// client
			Game.gameModeManager.networkView.RPC("ServerRequestSettings_RPC", Game.network.adminOnServer.Value);
		}
	}

	/// <summary>
	/// Called when the requested settings are ready, which ends the wait.
	/// </summary>
	private void OnSettingsReady()
	{
		fsm.SetState<GameStateServerGameModeCreateScene>();
	}
}
