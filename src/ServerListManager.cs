/*
 * Keeps a table of LAN game servers, found by polling each frame while discovery is enabled, and
 * raises added, updated and removed events as entries change; it empties the table when discovery
 * is off. It also republishes this server's game name, version, game mode, player counts and race
 * start time to the lobby registry and master server. This happens whenever a player, game mode or
 * race start time changes. Handlers are attached in Start and detached in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

public class ServerListManager : MonoBehaviour
{
	internal bool lanDiscoveryEnabled = false;

	/// <summary>
	/// Keyed by externalIP:externalPort.
	/// </summary>
	public Dictionary<string, uLink.HostData> lanServers = new Dictionary<string, uLink.HostData>();

	/// <summary>
	/// Seconds after which a polled entry counts as stale and is skipped.
	/// </summary>
	private float lanDataTimeout = 1f;

	public event Action<string, uLink.HostData> OnServerAdded;
	public event Action<string, uLink.HostData> OnServerUpdated;
	public event Action<string> OnServerRemoved;

	void Start()
	{
		Game.network.OnServerInitialized += OnServerInitialized;
		Game.playerManager.OnPlayerAdd += OnPlayerAdd;
		Game.playerManager.OnPlayerRemove += OnPlayerRemove;
		Game.gameModeManager.OnInitGameMode += OnInitGameMode;
		Game.gameModeManager.OnInitialGameModeSet += OnInitialGameModeSet;
		Game.stateManager.OnRaceStartTimeUpdated += OnRaceStartTimeUpdated;
	}

	void OnDestroy()
	{
		Game.network.OnServerInitialized -= OnServerInitialized;
		Game.playerManager.OnPlayerAdd -= OnPlayerAdd;
		Game.playerManager.OnPlayerRemove -= OnPlayerRemove;
		Game.gameModeManager.OnInitGameMode -= OnInitGameMode;
		Game.gameModeManager.OnInitialGameModeSet -= OnInitialGameModeSet;
		Game.stateManager.OnRaceStartTimeUpdated -= OnRaceStartTimeUpdated;
	}

	void Update()
	{
		// Update LAN data.
		if(lanDiscoveryEnabled)
			UpdateLanServers();
		else
			ClearLanServers();
	}

	void OnServerInitialized()
	{
		UpdateServerInfo();
	}

	void UpdateLanServers()
	{
		// Lan polling script:
		uLink.HostData[] servers = uLink.MasterServer.PollAndDiscoverLocalHosts(new uLink.HostDataFilter() { gameName = GameConfig.gameName }, GameConfig.defaultServerPortStart, GameConfig.defaultServerPortEnd, 0.5f);

		// toRemove starts as every known address, and each fresh address found is taken off it, so
		// what remains are servers missing from this poll or seen only with stale data. Example:
		// with A and B known and a poll returning fresh A and C, A is updated, C added and B
		// removed.
		List<string> toRemove = new List<string>(lanServers.Keys);

		for(int i = 0; i < servers.Length; ++i)
		{
			// Discard timed out data.
			if((System.DateTime.UtcNow - servers[i].timestamp).TotalSeconds > lanDataTimeout)
				continue;

			// Index host data by address.
			string address = string.Format("{0}:{1}", servers[i].externalIP, servers[i].externalPort);

			if(toRemove.Contains(address))
			{
				UpdateRegisteredServer(address, servers[i]);
				toRemove.Remove(address);
			}
			else
				AddRegisteredServer(address, servers[i]);
		}

		for(int i = 0; i < toRemove.Count; i++)
		{
			RemoveRegisteredServer(toRemove[i]);
		}
	}

	void ClearLanServers()
	{
		// The keys are copied first because removing entries while enumerating the dictionary's
		// own key collection throws.
		List<string> toRemove = new List<string>(lanServers.Keys);
		for(int i = 0; i < toRemove.Count; ++i)
		{
			RemoveRegisteredServer(toRemove[i]);
		}
	}

	void AddRegisteredServer(string address, uLink.HostData data)
	{
		// Add and fire event.
		lanServers.Add(address, data);

		if(OnServerAdded != null)
			OnServerAdded(address, lanServers[address]);
	}

	void RemoveRegisteredServer(string address)
	{
		// Remove and fire event.
		lanServers.Remove(address);

		if(OnServerRemoved != null)
			OnServerRemoved(address);
	}

	void UpdateRegisteredServer(string address, uLink.HostData data)
	{
		// Update and fire event.
		lanServers[address] = data;

		if(OnServerUpdated != null)
			OnServerUpdated(address, lanServers[address]);
	}

	void OnPlayerAdd(Player player)
	{
		UpdateServerInfo();
	}

	void OnPlayerRemove(Player player)
	{
		UpdateServerInfo();
	}

	void OnInitGameMode(GameMode gameMode)
	{
		UpdateServerInfo();
	}

	void OnRaceStartTimeUpdated()
	{
		UpdateServerInfo();
	}

	void OnInitialGameModeSet()
	{
		UpdateServerInfo();
	}

	void UpdateServerInfo()
	{
		var data = new ServerInfoData();

		data.gameName = GameConfig.gameName;
		data.gameVersion = GameConfig.version.ToString();
		// The game mode prefers the initial mode, then the current mode's type, then None.
		if(Game.gameModeManager.initialGameMode != GameModeType.None)
			data.gameMode = Game.gameModeManager.initialGameMode;
		else if(Game.gameModeManager.currentMode)
			data.gameMode = Game.gameModeManager.currentMode.type;
		else
			data.gameMode = GameModeType.None;
		data.numPlayers = uLink.Network.connections.Length;
		data.maxPlayers = uLink.Network.maxConnections;
		// A missing race start time is published as -1.
		data.raceStartTimeUnixTimestamp = Game.stateManager.raceStartTime != null ? TimeUtils.DateTimeToUnixTimestamp(Game.stateManager.raceStartTime.Value) : -1;

		// Only a lobby server pushes to the registry; the master server fields are set on every
		// call, with the race start timestamp carried in the comment field.
		if(uLobby.Lobby.peerType == uLobby.LobbyPeerType.Server)
			uLobby.ServerRegistry.UpdateServerData(data);
		
		uLink.MasterServer.gameName = GameConfig.gameName;
		uLink.MasterServer.dedicatedServer = false;
		uLink.MasterServer.gameMode = data.gameMode.ToString();
		uLink.MasterServer.comment = data.raceStartTimeUnixTimestamp.ToString();
	}

	readonly List<uLink.HostData> fakeHostData = new List<uLink.HostData>();
	float lastFakeDataUpdate = -10f;

	uLink.HostData[] GetFakeData()
	{
		// Regenerates five entries at most every 5 seconds; lastFakeDataUpdate starts at -10, so
		// the first call always builds them. Player counts are 1 to 3 because Random.Range's
		// integer upper bound is exclusive, and ports run from 25000 to 25004.
		if(Time.time - lastFakeDataUpdate > 5f)
		{
			fakeHostData.Clear();
			for(int i = 0; i < 5; ++i)
			{
				uLink.LocalHostData lhd = new uLink.LocalHostData();
				lhd.connectedPlayers = UnityEngine.Random.Range(1, 4);
				lhd.playerLimit = 4;
				lhd.gameMode = ((GameModeType) UnityEngine.Random.Range(0, 3)).ToString();

				IPEndPoint endPoint = new IPEndPoint(IPAddress.Loopback, 25000 + i);

				uLink.HostData hd = new uLink.HostData(lhd, endPoint, 20);

				fakeHostData.Add(hd);
			}
			lastFakeDataUpdate = Time.time;
		}

		// Timestamps are refreshed on every call so the entries stay newer than lanDataTimeout.
		for(int i = 0; i < fakeHostData.Count; ++i)
			fakeHostData[i].timestamp = DateTime.UtcNow;

		return fakeHostData.ToArray();
	}
} // class
