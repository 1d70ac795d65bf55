using System.Collections;
using UnityEngine;

#if !UNITY_WEBPLAYER
using uZone;
#endif

public class uZoneInstance : MonoBehaviour
{
	private bool initialized = false;
	private string publicIp;

	private void Awake()
	{
		if (uZone.Instance.wasStartedByuZone)
		{
			uLobby.Lobby.AddListener(this);

			Debug.Log(Console.Format(ConsoleMessageType.InstSrvr, "Instance was started by uZone... waiting for Lobby & Server init."));
		}
		else
		{
			Destroy(this);
		}
	}

	void uLobby_OnConnected()
	{
	}

	[RPC]
	private void OnInit_RPC(string ip)
	{
		if (!initialized)
		{
			uZone.Instance.Initialize(new uZone.Instance.GlobalEvents()
			                          {
				onInitialized = uZone_OnInitialized,
				onFailedToInitialize = uZone_OnFailedToInitialize,
				onNodeLost = uZone_OnNodeLost,
				onStoppingSignal = uZone_OnStoppingSignal
			}
			);

			Debug.Log(Console.Format(ConsoleMessageType.InstSrvr, "Instance ready, respond to uZone."));

			Game.network.StartServer(GameConfig.gameName, uZone.Instance.port, GameConfig.defaultMaxPlayers);
			publicIp = ip;

			initialized = true;
		}
	}

	private void uLink_OnServerInitialized()
	{
		Game.stateManager.CleanupAndStart(null);

		if (uLobby.Lobby.peerType == uLobby.LobbyPeerType.InstanceServer)
		{
			uLobby.ServerRegistry.AddServer(publicIp, uLink.Network.listenPort);
		}

		StartCoroutine(QuitIfNobodyConnects());
	}

	IEnumerator QuitIfNobodyConnects()
	{
		yield return new WaitForSeconds(GameConfig.instanceTimeout);
		QuitIfEmpty();
	}

	private void uZone_OnInitialized(uZone.InstanceID id)
	{
		Debug.Log(Console.Format(ConsoleMessageType.InstSrvr, "Instance initialized id={0}", id));
	}

	private void uZone_OnFailedToInitialize(uZone.ConnectionError error)
	{
		Debug.Log(Console.Format(ConsoleMessageType.InstSrvr, "Failed to initialize instance: {0}", error));
	}

	private void uZone_OnNodeLost()
	{
		Debug.Log(Console.Format(ConsoleMessageType.InstSrvr, "Connection to node lost..."));
	}

	private void uZone_OnStoppingSignal()
	{
		Debug.Log(Console.Format(ConsoleMessageType.InstSrvr, "Stopping signal received, terminating instance node..."));
		Game.stateManager.CleanupAndQuit();
	}

	private void uLink_OnPlayerDisconnected(uLink.NetworkPlayer player)
	{
		Debug.Log(Console.Format(ConsoleMessageType.InstSrvr, "Client disconnect, {0} clients still connected", uLink.Network.connections.Length));
		QuitIfEmpty();
	}

	void QuitIfEmpty()
	{
		if (uLink.Network.connections.Length == 0)
		{
			Game.stateManager.CleanupAndQuit();
		}
	}
}
