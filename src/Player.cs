using UnityEngine;

/// <summary>
/// One participant, local or remote: registers with the PlayerManager, holds its info, messages,
/// timer, camera and vehicle, and spawns and destroys its vehicle.
/// </summary>
[RequireComponent(typeof(uLink.NetworkView), typeof(PlayerInfo))]
[RequireComponent(typeof(MessageList), typeof(Timer))]
public class Player : uLink.MonoBehaviour
{
	public event PlayerManager.PlayerEvent OnAvatarSpawn;
	public event PlayerManager.PlayerEvent OnAvatarDestroy;

	/// <summary>
	/// Indexed by VehicleType.
	/// </summary>
	public GameObject[] vehiclePrefabs;

	public Vehicle vehicle;
	public GameCamera playerCamera;
	public Transform gameModeCompassTarget;
	public InputDevice manualInputDevice;

	public bool isLocal { get; private set; }
	public int localId { get; private set; }

	public PlayerInfo info { get { return GetComponent<PlayerInfo>(); } }
	public MessageList msg { get { return GetComponent<MessageList>(); } }
	public Timer timer { get { return GetComponent<Timer>(); } }

	/// <summary>
	/// Read when used, because online the manual device is set only after instantiation; remote
	/// players have none.
	/// </summary>
	public InputDevice inputDevice
	{
		get
		{
			if(!isLocal)
				return null;
			return manualInputDevice != null ? manualInputDevice : InputManager.activeDevice;
		}
	}

	void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo messageInfo)
	{
		Init();
	}

	public void Init()
	{
		isLocal = networkView.isMine || uLink.Network.peerType == uLink.NetworkPeerType.Disconnected;
		localId = -1;
		if(isLocal)
		{
			// The lowest id that no other local player holds.
			localId = 0;
			while(Game.playerManager.GetLocalPlayer(localId))
				localId++;
		}
		name = "Player" + (isLocal ? " - localId=" + localId : " - Remote");

		// Only the authority names and colours a player; clients are sent the values.
		if(!uLink.Network.isClient)
		{
			int index = Game.playerManager.players.Count;
			string[] nicknames = Game.playerManager.nicknames;
			info.SetNickname(nicknames != null && index < nicknames.Length ? nicknames[index] : "Player " + (index + 1));
			info.SetColor(index % Game.playerManager.colors.Length);
		}

		Game.playerManager.AddPlayer(this);
	}

	public Vehicle SpawnAvatar(VehicleType type, Vector3 position, Quaternion rotation)
	{
		GameObject vehicleObject;
		if(uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
		{
			vehicleObject = Instantiate(vehiclePrefabs[(int)type], position, rotation) as GameObject;
			vehicleObject.GetComponent<Vehicle>().Init(this);
		}
		else
		{
			// Owned like this player; Vehicle.uLink_OnNetworkInstantiate finds the player by the view id.
			vehicleObject = uLink.Network.Instantiate(networkView.owner, vehiclePrefabs[(int)type], position, rotation, 0, networkView.viewID);
		}
		return vehicleObject.GetComponent<Vehicle>();
	}

	/// <summary>
	/// The vehicle's OnDestroy then unlinks it and sends the destroy event.
	/// </summary>
	public void DestroyAvatar()
	{
		if(uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
			Destroy(vehicle.gameObject);
		else
			uLink.Network.Destroy(vehicle.gameObject);
	}

	public void SendAvatarSpawnEvent()
	{
		if(OnAvatarSpawn != null)
			OnAvatarSpawn(this);
	}

	public void SendAvatarDestroyEvent()
	{
		if(OnAvatarDestroy != null)
			OnAvatarDestroy(this);
	}

	[RPC]
	public void CleanupForDestroy_RPC()
	{
		// The authority takes the vehicle down with the player; the other peers follow its destroy.
		if(vehicle && !uLink.Network.isClient)
			DestroyAvatar();

		Game.playerManager.RemovePlayer(this);
	}

	void OnDestroy()
	{
		// A player destroyed without the cleanup step, as when its owner disconnects, still leaves.
		if(Game.playerManager && Game.playerManager.players.Contains(this))
			CleanupForDestroy_RPC();
	}
}
