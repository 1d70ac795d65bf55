/*
 * Wraps uLink networking: it connects, hosts and shuts down, and it passes the uLink callbacks on
 * as C# events. Connect and StartServer both wait for the state manager's cleanup coroutine before
 * they touch the network. It tracks one admin, which is either the host itself or a single client
 * that the server picks and informs through RPC_ReceiveAdminRights. The server status lives on
 * every peer through SetServerStatus_RPC. The setter only sends that RPC, so the stored value
 * changes when the RPC arrives. When a connection is still live on quit, the quit is delayed until
 * disconnection completes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Linq;

[RequireComponent(typeof(uLink.NetworkView))]
public class NetworkManager : uLink.MonoBehaviour
{
	public event Action OnConnectedToServer;
	public event Action OnServerInitialized;
	public event Action OnFailedToConnect;
	public event Action OnDisconnectedFromServer;
	public event Action OnServerUninitialized;
	public event Action OnReceivedAdminRights_Client;
	public event Action OnLostAdminRights_Client;
	public event Action OnAdminChanged_Server;
	

	/// <summary>
	/// Server-side record of the client that holds admin rights, or null when no client does.
	/// </summary>
	private uLink.NetworkPlayer? adminClientOnServer = null;
	/// <summary>
	/// True when the host itself is admin. Start sets it when the game is not running in batch
	/// mode.
	/// </summary>
	internal bool serverIsAdmin = false;
	/// <summary>
	/// When false, no client is ever made admin.
	/// </summary>
	internal bool allowClientAdmins = false;

	/// <summary>
	/// Client-side flag that only RPC_ReceiveAdminRights sets, and that a disconnect clears.
	/// </summary>
	private bool IsClientAdminOnServer = false;

	/// <summary>
	/// The host player wins over an admin client. The property always returns null on a non-server
	/// peer.
	/// </summary>
	internal uLink.NetworkPlayer? adminOnServer
	{
		get
		{
			if (uLink.Network.isServer)
			{
				if (serverIsAdmin)
					return uLink.Network.player;
				if (adminClientOnServer != null)
					return adminClientOnServer;
			}
			return null;
		}
	}

	/// <summary>
	/// A client reports what the server told it. Any other peer type reports serverIsAdmin.
	/// </summary>
	public bool isAdmin
	{
		get
		{
			if (uLink.Network.peerType == uLink.NetworkPeerType.Client)
				return IsClientAdminOnServer;

			return serverIsAdmin;
		}
	}

	void Awake()
	{
		uLink.Network.licenseKey = "YOUR-ULINK-LICENSE-KEY";
	}

	void Start()
	{
		// A batch-mode host has no local admin, and a uZone launch turns client admins off.
		serverIsAdmin = !StartupOptions.batchmode;
		allowClientAdmins = !uZone.Instance.wasStartedByuZone;
	}

	void OnDestroy()
	{
	}

	// Network cleanup to ensure we leave server and other clients gracefully
	void OnApplicationQuit()
	{
		// The quit is cancelled and then issued again by the coroutine once the network reports
		// disconnected.
		if (uLink.Network.peerType != uLink.NetworkPeerType.Disconnected)
		{
			Debug.Log(Console.Format(ConsoleMessageType.Network, "Waiting for network cleanup..."));
			StartCoroutine(DisconnectAndQuit());
			Application.CancelQuit();
		}
		else
		{
			Debug.Log(Console.Format(ConsoleMessageType.Network, "Network clean..."));
		}
	}

	IEnumerator DisconnectAndQuit()
	{
		ServerShutdown();
		Disconnect();

		// The coroutine waits one frame at a time. When Application.Quit runs again,
		// OnApplicationQuit sees Disconnected and lets the quit proceed.
		while (uLink.Network.peerType != uLink.NetworkPeerType.Disconnected)
			yield return 0;
		
		Application.Quit();
	}
	
	public void Connect(string ipAndPort)
	{
		// A string without a colon, or with a port that does not parse, falls back to the default
		// port.
		string[] splitAddress = ipAndPort.Split(':');
		string ip = splitAddress[0];
		int port = GameConfig.defaultServerPortStart;
		int parsedPort;
		
		if (splitAddress.Length > 1 && int.TryParse(splitAddress[1], out parsedPort))
			port = parsedPort;
		
		Connect(ip, port);
	}

	public void Connect(string ip, int port)
	{
		// An already connected client ignores the request.
		if (uLink.Network.peerType == uLink.NetworkPeerType.Client && uLink.Network.status == uLink.NetworkStatus.Connected)
			return;

		StartCoroutine(Connect_Coroutine(ip, port));
	}

	private IEnumerator Connect_Coroutine(string ip, int port)
	{
		// Cleanup must finish before the connection attempt starts.
		yield return StartCoroutine(Game.stateManager.Cleanup_Coroutine(false));

		uLink.Network.Connect(ip, port);

		Debug.Log(Console.Format(ConsoleMessageType.Network, "Trying to connect to " + ip + ":" + port));
	}

	public void Disconnect()
	{
		if (uLink.Network.peerType != uLink.NetworkPeerType.Client)
			return;

		uLink.Network.Disconnect();
	}

	public void StartServer()
	{
		// The default server is given a port range, not a single port.
		StartServer(GameConfig.gameName, GameConfig.defaultServerPortStart, GameConfig.defaultServerPortEnd, GameConfig.defaultMaxPlayers);
	}

	public void StartServer(string serverName, int serverPort, int numPlayers)
	{
		StartServer(serverName, serverPort, serverPort, numPlayers);
	}

	public void StartServer(string serverName, int serverPortStart, int serverPortEnd, int numPlayers)
	{
		// Hosting only starts from a fully disconnected state.
		if (uLink.Network.peerType != uLink.NetworkPeerType.Disconnected)
			return;

		StartCoroutine(StartServer_Coroutine(serverName, serverPortStart, serverPortEnd, numPlayers));
	}

	private IEnumerator StartServer_Coroutine(string serverName, int serverPortStart, int serverPortEnd, int numPlayers)
	{
		yield return StartCoroutine(Game.stateManager.Cleanup_Coroutine(false));

		Debug.Log(Console.Format(ConsoleMessageType.Network, "Starting Server - \"" + serverName + "\" Port Range Start: " + serverPortStart + " Port Range End: " + serverPortEnd + " IP: " + uLink.Network.player.ipAddress + " Num Players:" + numPlayers + "..."));

		// Equal ends call the single-port overload. Otherwise the whole range is passed to uLink.
		if (serverPortEnd == serverPortStart)
			uLink.Network.InitializeServer(numPlayers, serverPortStart);
		else
			uLink.Network.InitializeServer(numPlayers, serverPortStart, serverPortEnd);

		if (StartupOptions.batchmode)
		{
			uLink.MasterServer.dedicatedServer = true;
		}
	}

	public void ServerShutdown()
	{
		if (uLink.Network.peerType != uLink.NetworkPeerType.Server)
			return;

		Debug.Log(Console.Format(ConsoleMessageType.Network, "Shutting down Server..."));

		// Every client connection is closed with the flag set to true, and then the server
		// disconnects immediately.
		foreach (uLink.NetworkPlayer connection in uLink.Network.connections)
		{
			uLink.Network.CloseConnection(connection, true);
		}

		uLink.Network.DisconnectImmediate();
	}

	private void uLink_OnConnectedToServer()
	{
		string log = "Connected to server " + uLink.Network.connections[0].ipAddress + ":" + uLink.Network.connections[0].port + "...";
		Debug.Log(Console.Format(ConsoleMessageType.Network, log));

		// Local state switches into client mode before listeners are told about the connection.
		Game.stateManager.CleanupAndActivateClientMode();

		if (OnConnectedToServer != null)
		{
			OnConnectedToServer();
		}
	}

	private void uLink_OnFailedToConnect(uLink.NetworkConnectionError error)
	{
		Debug.Log(Console.Format(ConsoleMessageType.Network, "Could not connect to server..."));
		if (OnFailedToConnect != null)
		{
			OnFailedToConnect();
		}
	}

	private void uLink_OnDisconnectedFromServer(uLink.NetworkDisconnection info)
	{
		
		// Disconnection kinds other than these two log an empty message.
		string log = string.Empty;
		
		if (info == uLink.NetworkDisconnection.Disconnected)
		{
			log = "Disconnected from server...";
		}
		
		if (info == uLink.NetworkDisconnection.LostConnection)
		{
			log = "Lost connection to server...";
		}

		Debug.Log(Console.Format(ConsoleMessageType.Network, log));
		// Admin rights do not carry over to a later connection.
		IsClientAdminOnServer = false;
		if (OnDisconnectedFromServer != null)
		{
			OnDisconnectedFromServer();
		}
	}

	private void uLink_OnServerInitialized()
	{
		Debug.Log(Console.Format(ConsoleMessageType.Network, "Server successfully started on port " + uLink.Network.listenPort));
		
		// Initialize Host as player, admins shouldn't need to start a class...
		if (!uZone.Instance.wasStartedByuZone && !StartupOptions.batchmode)
		{
			Game.playerManager.SpawnPlayerObject(uLink.Network.player);
		}

		// The setter broadcasts this value, so every peer stores it when the RPC arrives.
		serverStatus = ServerStatus.WaitingForPlayers;
		
		if (OnServerInitialized != null)
		{
			OnServerInitialized();
		}
	}

	private void uLink_OnServerUninitialized(uLink.NetworkDisconnection info)
	{
		Debug.Log(Console.Format(ConsoleMessageType.Network, "Server uninitialized..."));

		// An instance server under the lobby leaves the lobby's server registry. Any other server
		// unregisters from the master server.
		if (uLobby.Lobby.peerType == uLobby.LobbyPeerType.InstanceServer)
			uLobby.ServerRegistry.RemoveServer();
		else
			uLink.MasterServer.UnregisterHost();

		serverStatus = ServerStatus.NotActive;

		if (OnServerUninitialized != null)
		{
			OnServerUninitialized();
		}
	}

	private void uLink_OnPlayerConnected(uLink.NetworkPlayer player)
	{
		// Make the first client the default admin for now
		if (allowClientAdmins && !serverIsAdmin)
		{
			if (adminClientOnServer == null)
				SetAdmin(player);
		}
		
		// When a player joins make sure all our friends know our status...
		networkView.RPC("SetServerStatus_RPC", player, serverStatus);
		
		Game.playerManager.SpawnPlayerObject(player);

		Debug.Log(Console.Format(ConsoleMessageType.Network, "Player " + player.ToString() + " connected..."));
	}

	private void uLink_OnPlayerDisconnected(uLink.NetworkPlayer player)
	{
		// The player's network objects and buffered RPCs are removed so that later joiners do not
		// receive them.
		uLink.Network.DestroyPlayerObjects(player);
		uLink.Network.RemoveRPCs(player);		
		
		if (player == adminClientOnServer)
		{
			adminClientOnServer = null;
		}
		
		// Admin rights pass to the first remaining connection when the admin leaves.
		if (allowClientAdmins && !serverIsAdmin && adminClientOnServer == null && uLink.Network.connections.Length > 0)
		{
			SetAdmin(uLink.Network.connections[0]);
		}

		// The check is deferred to the end of the frame so that the player list reflects the
		// removal. If only one player is left, the status drops back to waiting.
		UnityExtensions.DoActionAtEndOfFrame(this, () =>
		{
			if (Game.playerManager.players.Count == 1)
			{
				serverStatus = ServerStatus.WaitingForPlayers;
			}
		});

		Debug.Log(Console.Format(ConsoleMessageType.Network, "Player " + player.ToString() + " disconnected..."));
	}

	void uLink_OnFailedToConnectToMasterServer(uLink.NetworkConnectionError error)
	{
		Debug.Log(Console.Format(ConsoleMessageType.Network, "Master Server Error: {0}", error));
	}

	private void SetAdmin(uLink.NetworkPlayer player)
	{
		// remove admin rights from old player
		if (adminClientOnServer != null)
		{
			// The old admin is told that it lost its rights before the new admin is told that it
			// has them.
			networkView.RPC("RPC_ReceiveAdminRights", adminClientOnServer ?? uLink.NetworkPlayer.unassigned, false);
		}
		
		// set new player as the admin
		networkView.RPC("RPC_ReceiveAdminRights", player, true);
		adminClientOnServer = player;
		
		Debug.Log(Console.Format(ConsoleMessageType.Network, "Server set admin: " + player));

		if (OnAdminChanged_Server != null)
		{
			OnAdminChanged_Server();
		}
	}

	[RPC]
	private void RPC_ReceiveAdminRights(bool newIsAdmin)
	{
		IsClientAdminOnServer = newIsAdmin;
		
		// if this client is the defined gameAdmin activate the adminButtons
		if (IsClientAdminOnServer)
		{
			Debug.Log(Console.Format(ConsoleMessageType.Network, "Received admin rights!"));
			if (OnReceivedAdminRights_Client != null)
			{
				OnReceivedAdminRights_Client();
			}
		}
		else
		{
			Debug.Log(Console.Format(ConsoleMessageType.Network, "Lost admin rights!"));
			if (OnLostAdminRights_Client != null)
			{
				OnLostAdminRights_Client();
			}
		}
	}

	#region ServerStatus functions

	public enum ServerStatus
	{
		NotActive,
		Running,
		WaitingForPlayers,
		Starting
	}

	/// <summary>
	/// A disconnected peer always reads NotActive, whatever value is stored. The setter does
	/// nothing except on the server, and RPCMode.All includes the server, so its own value updates
	/// as well.
	/// </summary>
	public ServerStatus serverStatus
	{
		get
		{
			if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
				return ServerStatus.NotActive;
			return _serverStatus;
		}
		private set
		{
			if (!uLink.Network.isServer)
				return;

			networkView.RPC("SetServerStatus_RPC", uLink.RPCMode.All, value);
		}
	}
	private ServerStatus _serverStatus;

	#region RPC Events
	
	[RPC]
	private void SetServerStatus_RPC(ServerStatus status)
	{
		_serverStatus = status;
	}

	void uLink_OnPlayerApproval(uLink.NetworkPlayerApproval approval)
	{
		// The count includes the player being approved. A lone host plus the newcomer makes 2 and
		// starts the game, but a third player does not. A running mode that matches a non-None
		// initial mode is kept, and any other mode goes through a full restart.
		if (Game.playerManager.players.Count + 1 == 2 && Game.gameModeManager.currentMode != null)
		{
			Debug.Log(Console.Format(ConsoleMessageType.InstSrvr, "More than one player connected, restart and go..."));
			serverStatus = ServerStatus.Running;
			if (Game.gameModeManager.initialGameMode != GameModeType.None && Game.gameModeManager.currentMode.type == Game.gameModeManager.initialGameMode)
				Game.stateManager.CleanupAndStart_KeepGameMode();
			else
				Game.stateManager.CleanupAndStart();
		}
	}

	#endregion

	#endregion
}
