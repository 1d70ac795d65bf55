// Stand-in for uLobby (lobby server client). The lobby is a server that is not rebuilt: a
// connection is made to no one and always succeeds on the next frame, the listeners get the
// lobby's callbacks and RPCs by name, and a game requested with RequestGame_RPC is the game
// server at the address the lobby was reached at (the setting MASTER_STATIC_ADDRESS).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using UnityEngine;

namespace uLobby
{
	public enum LobbyPeerType { Disconnected, Client, Server, InstanceServer }

	public enum LobbyConnectionStatus { Disconnected, Connecting, Connected }

	public enum LobbyConnectionError { InvalidAddressOrPort }

	public class LobbyPeer
	{
		public static LobbyPeer lobby { get; private set; }

		public IPEndPoint endpoint { get; private set; }

		internal LobbyPeer(IPEndPoint endpoint)
		{
			this.endpoint = endpoint;
			lobby = this;
		}
	}

	public static class Lobby
	{
		public delegate void OnConnectedHandler();
		public delegate void OnDisconnectedHandler();
		public delegate void OnFailedToConnectHandler(LobbyConnectionError error);

		static readonly List<MonoBehaviour> listeners = new List<MonoBehaviour>();

		public static LobbyPeerType peerType { get; private set; }
		public static LobbyConnectionStatus connectionStatus { get; private set; }
		public static bool isConnected { get { return connectionStatus == LobbyConnectionStatus.Connected; } }

		public static void AddListener(MonoBehaviour listener) { listeners.Add(listener); }

		public static void ConnectAsClient(string host, int port) { Connect(host, port, LobbyPeerType.Client); }

		// Only an instance started by uZone connects as a server.
		public static void ConnectAsServer(string host, int port) { Connect(host, port, LobbyPeerType.InstanceServer); }

		static void Connect(string host, int port, LobbyPeerType type)
		{
			IPAddress address;
			if (!IPAddress.TryParse(host, out address)) address = Dns.GetHostAddresses(host)[0];
			new LobbyPeer(new IPEndPoint(address, port));
			connectionStatus = LobbyConnectionStatus.Connecting;
			Later(() =>
			{
				connectionStatus = LobbyConnectionStatus.Connected;
				peerType = type;
				Send("uLobby_OnConnected");
				// The instance manager tells a new instance its public address.
				if (type == LobbyPeerType.InstanceServer) Send("OnInit_RPC", "127.0.0.1");
			});
		}

		public static void RPC(string rpcName, LobbyPeer target, params object[] args)
		{
			if (rpcName == "RequestGame_RPC")
				Later(() => Send("GameRequestSuccessful_RPC", args[0], target.endpoint.Address + ":" + target.endpoint.Port));
			else
				Debug.LogWarning("The lobby has no RPC " + rpcName);
		}

		// Answers arrive on the next frame, as from a server.
		static void Later(Action action)
		{
			MonoBehaviour host = listeners.Find(l => l && l.gameObject.activeInHierarchy);
			if (host) host.StartCoroutine(NextFrame(action));
			else action();
		}

		static IEnumerator NextFrame(Action action)
		{
			yield return null;
			action();
		}

		static void Send(string name, params object[] args)
		{
			foreach (MonoBehaviour listener in listeners.ToArray())
			{
				if (!listener) continue;
				MethodInfo method = listener.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (method != null) method.Invoke(listener, args);
			}
		}
	}

	public static class ServerRegistry
	{
		public static void AddServer(string host, int port) { }
		public static void RemoveServer() { }
		public static void UpdateServerData(object data) { }
	}

	public struct AccountID
	{
		public string value;

		public AccountID(string value) { this.value = value; }
	}
}
