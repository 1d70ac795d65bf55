/*
 * Keeps the registry of Player objects on this peer and spawns, destroys and looks them up,
 * working both offline and over uLink. AddPlayer and RemovePlayer keep players, localPlayers and
 * ownPlayer in step and raise the manager's events. The avatar spawn and destroy events of each
 * added player are forwarded through redirect handlers. Offline, every call runs locally. When
 * connected, spawning, cleanup and the player limit go through uLink instantiation and RPCs so all
 * peers see them. GetRanking orders players by score.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(uLink.NetworkView))]
public class PlayerManager : uLink.MonoBehaviour
{
	public delegate void PlayerEvent(Player player);
	
	public event PlayerEvent OnPlayerAdd;
	public event PlayerEvent OnOwnPlayerAdd;
	public event PlayerEvent OnPlayerRemove;

	public event PlayerEvent OnAvatarSpawn;
	public event PlayerEvent OnAvatarDestroy;
	
	public string[] nicknames;
	
	/// <summary>
	/// When connected, setting sends the new limit to every peer through a buffered RPC, so peers
	/// that join later also receive it; offline it is applied directly. Assigning the current value
	/// does nothing.
	/// </summary>
	public int maxPlayers
	{
		get
		{
			return _maxPlayers;
		}

		set
		{
			if(value == _maxPlayers)
				return;

			if(uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
				SetMaxPlayers_RPC(value);
			else
				GetComponent<uLink.NetworkView>().RPC("SetMaxPlayers_RPC", uLink.RPCMode.AllBuffered, value);
		}
	}
	[UnityEngine.RPC]
	protected void SetMaxPlayers_RPC(int maxPlayers)
	{
		_maxPlayers = maxPlayers;
	}
	
	public GameObject playerPrefab;

	public Player ownPlayer { get; private set; } // Shortcut to our own player object.
	public List<Player> players { get; private set; } // List of all connected players.
	public List<Player> localPlayers { get; private set; }	// List of local players.

	// Predefined colors for player name tags etc
	public Color[] colors = new Color[] { new Color(210.0f / 255.0f, 66.0f / 255.0f, 58.0f / 255.0f),
										  new Color(122.0f / 255.0f, 1.0f, 108.0f / 255.0f),
										  new Color(1.0f, 246.0f / 255.0f, 167.0f / 255.0f),
										  new Color(105.0f / 255.0f, 116.0f / 255.0f, 206.0f / 255.0f),
									      new Color(232.0f / 255.0f, 108.0f / 255.0f, 1.0f),
										  new Color(1.0f, 153.0f / 255.0f, 86.0f / 255.0f),
										  new Color(1.0f, 108.0f / 255.0f, 185.0f / 255.0f),
										  new Color(194.0f / 255.0f, 194.0f / 255.0f, 194.0f / 255.0f),
										  new Color(27.0f / 255.0f, 27.0f / 255.0f, 27.0f / 255.0f),
										  
										  Color.magenta,
										  Color.white
	};
	
	/// <summary>
	/// Adopts any Player objects already in the scene and counts all of them as local. The
	/// maxPlayers assignment goes through the setter after _maxPlayers already holds its
	/// initializer value of 2, so if the configured default is also 2 nothing is sent.
	/// </summary>
	void Awake()
	{
		players = new List<Player>();
		players.AddRange(FindObjectsOfType(typeof(Player)) as Player[]);

		localPlayers = new List<Player>();
		localPlayers.AddRange(players);

		maxPlayers = GameConfig.defaultMaxPlayers;

	}
	private int _maxPlayers = 2;
	
	/// <summary>
	/// Offline the player is spawned as unassigned, which takes the local branch of the overload
	/// below; when connected, the object is owned by this peer.
	/// </summary>
	public void SpawnPlayerObject(InputDevice device = null)
	{
		if(uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
			SpawnPlayerObject(uLink.NetworkPlayer.unassigned, device);
		else
			SpawnPlayerObject(uLink.Network.player, device);
	}

	public void SpawnPlayerObject(uLink.NetworkPlayer player, InputDevice device = null)
	{
		Debug.Log(Console.Format(ConsoleMessageType.Game, "PlayerManager: Spawn player object"));
		// The local branch calls Init itself, while the networked branch only hands over the input
		// device and leaves initialization to the instantiated object.
		if(player == uLink.NetworkPlayer.unassigned)
		{
			GameObject gameObject = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			Player localPlayer = gameObject.GetComponent<Player>();
			localPlayer.manualInputDevice = device;
			gameObject.GetComponent<Player>().Init();
		}
		else
		{
			GameObject playerObject = uLink.Network.Instantiate(player, playerPrefab, Vector3.zero, Quaternion.identity, 0);
			playerObject.GetComponent<Player>().manualInputDevice = device;
		}
	}
	
	public void CleanupAndDestroyAllPlayerObjects()
	{
		// Walks backwards so the loop stays valid if players shrinks while objects are being
		// destroyed.
		for (int i = players.Count - 1; i >= 0; --i)
		{
			DestroyPlayerObject(players[i]);
		}
	}
	
	public void DestroyPlayerObject(Player player)
	{
		Debug.Log(Console.Format(ConsoleMessageType.Game, "PlayerManager: Destroy player object: " + player.name));
		
		// Do a cleanup step first
		if(uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
		{
			player.CleanupForDestroy_RPC();
		}
		else
		{
			// RPCMode.All runs the cleanup on every peer, this one included, before the object is
			// destroyed below.
			player.GetComponent<uLink.NetworkView>().RPC("CleanupForDestroy_RPC", uLink.RPCMode.All);
		}
		
		if(uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
			Destroy(player.gameObject);
		else
			uLink.Network.Destroy(player.gameObject);
	}

	public void AddPlayer(Player player)
	{
		// Add to list of players.
		players.Add(player);

		// A player counts as local when this peer owns its NetworkView, or when there is no
		// network at all, in which case every player is local.
		if(player.GetComponent<uLink.NetworkView>().isMine || uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
			localPlayers.Add(player);

		// Propagate player events.
		player.OnAvatarSpawn += OnAvatarSpawn_Redirect;
		player.OnAvatarDestroy += OnAvatarDestroy_Redirect;

		// If this is our own player, store it in the ownPlayer shortcut.
		if(player.networkView.isMine)
			ownPlayer = player;

		// OnPlayerAdd is raised before OnOwnPlayerAdd, and the latter only when this player became
		// ownPlayer just above; a later owned player replaces the earlier ownPlayer.
		if(OnPlayerAdd != null)
			OnPlayerAdd(player);

		if(player == ownPlayer && OnOwnPlayerAdd != null)
			OnOwnPlayerAdd(player);
    }

	#region Player spawning

	void OnAvatarSpawn_Redirect(Player player)
	{
		if(OnAvatarSpawn != null)
			OnAvatarSpawn(player);
		
		Debug.Log(Console.Format(ConsoleMessageType.Game, "Vehicle \'"+player.vehicle.type+" for player \'"+player+"\' spawned"));
	}
	
	void OnAvatarDestroy_Redirect(Player player)
	{
		if(OnAvatarDestroy != null)
			OnAvatarDestroy(player);
		
		Debug.Log(Console.Format(ConsoleMessageType.Game, "Avatar for player \'"+player+"\' destroyed"));
	}

	#endregion
	
	public void RemovePlayer(Player player)
	{
		// Remove from list of players.
		if(localPlayers.Contains(player))
			localPlayers.Remove(player);

		if(players.Contains(player))
			players.Remove(player);

		// Only the server drops the buffered instantiation, so that peers connecting later do not
		// recreate this player.
		if(player.GetComponent<uLink.NetworkView>() && uLink.Network.isServer)
			uLink.Network.RemoveInstantiate(player.GetComponent<uLink.NetworkView>().viewID);

		// Remove redirect
		player.OnAvatarSpawn -= OnAvatarSpawn_Redirect;
		player.OnAvatarDestroy -= OnAvatarDestroy_Redirect;

		if(OnPlayerRemove != null)
			OnPlayerRemove(player);
	}

	/// <summary>
	/// Finds the player with the specified viewId.
	/// </summary>
	public Player GetPlayer(uLink.NetworkViewID viewId)
	{
		foreach(Player player in players)
		{
			if(player.GetComponent<uLink.NetworkView>().viewID == viewId)
				return player;
		}
		
		return null;
	}

	public Player GetPlayer(uLink.NetworkPlayer networkPlayer)
	{
		// The unassigned player stands for offline play and maps to the first local player, which
		// requires localPlayers to be non-empty.
		if(networkPlayer == uLink.NetworkPlayer.unassigned)
			return localPlayers[0];
		
		foreach(Player player in players)
		{
			if(player.GetComponent<uLink.NetworkView>().owner == networkPlayer)
				return player;
		}
		
		return null;
	}

	public Player GetLocalPlayer(int localId)
	{
		// Searches all players, not only localPlayers, and returns the first with a matching
		// localId, or null.
		foreach(Player player in players)
		{
			if(player.localId == localId)
				return player;
		}
		
		return null;
	}

	// Return a List Of Players In order of goodness
	public List<Player> GetRanking()
	{
		// Example: alive players with scores 5, 12 and 8 plus one player X without a vehicle
		// become 5, 8, 12, X; reversing the first three gives 12, 8, 5, X. A null vehicle fails
		// the is test, so such players go to rest.
		List<Player> ranking = new List<Player>();
		List<Player> rest = new List<Player>();

		// First, split players who are alive and who are not
		foreach(Player player in players)
		{
			// Check if the player is alive or not
			if(player.vehicle is Vehicle)
				ranking.Add(player);
			else
				rest.Add(player);
		}

		// Sort alive players by score
		ranking.Sort((Player p1, Player p2) => p1.info.score.CompareTo(p2.info.score));

		// Add the non alive players
		foreach(Player player in rest)
            ranking.Add(player);

		// Only the alive players, sorted ascending, are reversed, so the highest score comes first
		// and the vehicleless players stay at the end.
		ranking.Reverse(0, ranking.Count - rest.Count);

		return ranking;
	}
	
	
	#region misc
    public void SpawnVehiclesForAllPlayers(bool wingsEnabled = true)
    {
		// Players that already have a vehicle keep it and their score; the others get their score
		// reset to 0 and a default vehicle at the origin.
		for(int i = 0; i < players.Count; ++i)
		{
			Player player = players[i];
			if(player.vehicle != null) continue;

			player.info.SetScore(0);
			Vehicle vehicle = player.SpawnAvatar(VehicleType.Default, Vector3.zero, Quaternion.identity);
			vehicle.wingsEnabled = wingsEnabled;
		}
    }
	
	#endregion
	
} // class
