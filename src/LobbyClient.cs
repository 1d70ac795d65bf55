/*
 * Keeps this game connected to the lobby for as long as the behaviour runs. Start registers the
 * component as a uLobby listener and starts an endless coroutine. Whenever the lobby is
 * disconnected, that coroutine may first pick a master server by downloading a list and pinging
 * every valid entry. It then connects as a server or as a client. The uLobby callbacks log the
 * outcome and raise the matching static events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using uLink;
using uLobby;

public class LobbyClient : uLink.MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so if several instances exist, the one that woke last is kept.
	/// </summary>
	public static LobbyClient instance;

	public static event Lobby.OnDisconnectedHandler OnDisconnected;
	public static event Lobby.OnConnectedHandler OnConnected;
	public static event Lobby.OnFailedToConnectHandler OnConnectionFailed;

	public static bool isConnected
	{
		get
		{
			return Lobby.isConnected;
		}
	}

	public static string address
	{
		get
		{
			// In dynamic mode this stays null until GetDynamicAddress has chosen a server, and
			// Connect reads it here.
			if (GameConfig.masterServerIsDynamic)
			{
				return dynamicAddress;
			}
			else
			{
				return GameConfig.masterServerStaticAddress;
			}
		}
	}

	public static string dynamicAddress;



	void Awake ()
	{
        instanceManager = GetComponentInChildren<MatchmakingClient>();
		instance = this;
	}

    public static MatchmakingClient instanceManager = null;

    // Use this for initialization
    void Start () {

		Lobby.AddListener(this);
		StartCoroutine(ConnectLoop());
	}

	/// <summary>
	/// In dynamic mode, the address is cleared and fetched again before every reconnect, retrying
	/// every 3 seconds (30 in the editor) until a fetch succeeds. While connected, it only polls at
	/// the same interval, and the loop never ends.
	/// </summary>
	IEnumerator ConnectLoop ()
	{
		while (true)
		{
			if (!Lobby.isConnected)
			{
				dynamicAddress = null;
				while (GameConfig.masterServerIsDynamic && dynamicAddress == null)
				{
					yield return StartCoroutine(GetDynamicAddress());
					if (dynamicAddress == null)
					{
						yield return new WaitForSeconds(Application.isEditor ? 30 : 3);
					}
				}

				yield return StartCoroutine(Connect());
			}

			while (Lobby.isConnected)
			{
				yield return new WaitForSeconds(Application.isEditor ? 30 : 3);
			}
		}
	}

	IEnumerator GetDynamicAddress ()
	{
		dynamicAddress = null;
		// CACHE_ID gets the current time, so each request URL differs and a cached copy of the
		// list is not reused.
		string url = GameConfig.masterServerDynamicListUrl.Replace("{VERSION}", GameConfig.version.ToString()).Replace("{CACHE_ID}", DateTime.Now.ToFileTimeUtc().ToString());
		WWW www = new WWW(url);
		
		Debug.Log(Console.Format(ConsoleMessageType.Lobby, "Loading master server list: " + www.url));

		// Polled once per frame for up to 5 seconds; on timeout the request is disposed and
		// dynamicAddress stays null.
		Timeout timeout = new Timeout(5);
		while (!www.isDone && !timeout.HasTimedOut())
		{
			yield return 0;
		}
		if (!www.isDone)
		{
			www.Dispose();
			Debug.Log(Console.Format(ConsoleMessageType.Lobby, "Couldn't load master server list: Timeout"));
			yield break;
		}

		if (www.error != null)
		{
			Debug.Log(Console.Format(ConsoleMessageType.Lobby, "Couldn't load master server list: " + www.error));
			yield break;
		}

		string[] listEntries = www.text.Split('\n');

		Dictionary<string, int> ports = new Dictionary<string, int>();
		List<Ping> pings = new List<Ping>();

		for (int i = 0; i < listEntries.Length; i++)
		{
			if (listEntries[i].Trim().Length == 0)
			{
				continue;
			}

			string host;
			int port;
			if (!NetworkUtils.GetHostAndPortFromAddress(listEntries[i], out host, out port))
			{
				Debug.LogError(string.Format("'{0}' is no valid address", listEntries[i]));
			}
			else
			{
				// Ports are keyed by host so the port can be found again from each Ping's ip once
				// pinging ends.
				ports.Add(host, port);
				Ping ping = new Ping(host);
				pings.Add(ping);
			}
		}

		if (pings.Count == 0)
		{
			Debug.Log(Console.Format(ConsoleMessageType.Lobby, "No master servers found in list"));
			yield break;
		}

		bool allPingsDone = false;
		// All pings share one 2-second budget, and any ping still running afterwards is logged as
		// a timeout.
		Timeout pingTimeout = new Timeout(2);

		while (!allPingsDone && !pingTimeout.HasTimedOut())
		{
			yield return 0;

			allPingsDone = true;
			for (int i = 0; i < pings.Count; i++)
			{
				allPingsDone &= pings[i].isDone;
			}
		}

		string pingInfo = "Master server ping times:\n";
		Ping lowestPing = null;
		for (int i = 0; i < pings.Count; i++)
		{
			pingInfo += string.Format("{0}:{1} ping={2}\n", pings[i].ip, ports[pings[i].ip], 
				pings[i].isDone ? pings[i].time.ToString() : "timeout");

			// Keeps the fastest ping that finished with a time above -1. For example, finished
			// times of 80 and 40 select the 40 ms server.
			if (lowestPing == null || lowestPing.time > pings[i].time)
			{
				if (pings[i].isDone && pings[i].time > -1)
				{
					lowestPing = pings[i];
				}
			}
		}

		if (lowestPing != null)
		{
			Debug.Log(Console.Format(ConsoleMessageType.Lobby, "Use master server {0}\n{1}", lowestPing.ip, pingInfo));
			dynamicAddress = NetworkUtils.GetAddress(lowestPing.ip, ports[lowestPing.ip]);
		}
		else
		{
			Debug.Log(string.Format("No master server found.\n{0}", pingInfo));
		}
	}

	IEnumerator Connect ()
	{
		Debug.Log(Console.Format(ConsoleMessageType.Lobby, "Connecting to lobby: {0}", address));
		
		string host;
		int port;
		NetworkUtils.GetHostAndPortFromAddress(address, out host, out port);
		// Sessions launched by uZone connect as a server, and all others connect as a client. Only
		// the client call is guarded, and any exception it throws is reported as
		// InvalidAddressOrPort.
		if (uZone.Instance.wasStartedByuZone)
		{
			Lobby.ConnectAsServer(host, port);
		}else{
			try {
				Lobby.ConnectAsClient(host, port);
			}
			catch (System.Exception e)
			{
				Debug.Log(e.Message);
				if (OnConnectionFailed != null)
				{
					OnConnectionFailed(LobbyConnectionError.InvalidAddressOrPort);
				}
			}
		}
       // Waiting out the Connecting state means ConnectLoop checks Lobby.isConnected only after
       // this attempt has resolved.
       while (Lobby.connectionStatus == LobbyConnectionStatus.Connecting)
		{
      yield return 0;
		}
	}

	/// <summary>
	/// uLobby invokes this and the two handlers below because of AddListener in Start, and each one
	/// raises its event only when something has subscribed.
	/// </summary>
	void uLobby_OnConnected()
	{
		Debug.Log(Console.Format(ConsoleMessageType.Lobby, "Connected to Lobby ("+ LobbyPeer.lobby.endpoint+"), Connection Type: "+Lobby.peerType));

		if (OnConnected != null)
		{
			OnConnected();
		}
	}

	void uLobby_OnDisconnected()
	{
		Debug.Log(Console.Format(ConsoleMessageType.Lobby, "Disconnected from Lobby"));

		if (OnDisconnected != null)
		{
			OnDisconnected();
		}
	}

	void uLobby_OnFailedToConnect(LobbyConnectionError error)
	{
		Debug.Log(Console.Format(ConsoleMessageType.Lobby, "Couldn't connect to Lobby"));

		if (OnConnectionFailed != null)
		{
			OnConnectionFailed(error);
		}
	}
}
