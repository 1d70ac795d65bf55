// Stand-in for uLink.Network: one process is one peer. A server listens on its port (TCP) and
// clients connect to it. RPCs (by method name to the [RPC] methods beside a NetworkView) and
// instantiates travel as frames (Messages.cs); the server relays what clients send and keeps the
// buffered ones for players who join later. What arrives is handled on the main thread at the
// start of each frame; the uLink_On... callbacks go to every active script.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace uLink
{
	public static class Network
	{
		// View ids from Network.Instantiate (allocated by the server) lie above the local ones.
		const int FirstAllocatedViewID = 1 << 20;
		const int ConnectTimeoutMilliseconds = 5000;

		internal static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static readonly Dictionary<NetworkViewID, NetworkView> views = new Dictionary<NetworkViewID, NetworkView>();
		static readonly List<Connection> clients = new List<Connection>();
		static readonly List<Message> buffered = new List<Message>();
		static readonly Dictionary<(Type, string), MethodInfo> rpcMethods = new Dictionary<(Type, string), MethodInfo>();
		static TcpListener listener;
		static Connection server;
		static object connectAttempt;
		static double timeOffset;
		static int lastLocalViewID;
		static int lastAllocatedViewID = FirstAllocatedViewID;
		static int lastPlayerID;

		static Network() { Time.frameStarting += HandleArrived; }

		public static string licenseKey { get; set; }
		public static NetworkPeerType peerType { get; private set; }
		public static NetworkStatus status { get; private set; }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get; private set; } = NetworkPlayer.unassigned;
		public static NetworkPlayer[] connections
		{
			get
			{
				if (isServer) return clients.ConvertAll(c => c.player).ToArray();
				return status == NetworkStatus.Connected ? new[] { NetworkPlayer.server } : new NetworkPlayer[0];
			}
		}
		public static int listenPort { get; private set; }
		public static int maxConnections { get; private set; }
		public static double time { get { return clock.Elapsed.TotalSeconds + timeOffset; } }

		public static NetworkConnectionError InitializeServer(int maxConnections, int listenPort)
		{
			return InitializeServer(maxConnections, listenPort, listenPort);
		}

		// Listens on the first free port of the range.
		public static NetworkConnectionError InitializeServer(int maxConnections, int listenPortStart, int listenPortEnd)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			for (int port = listenPortStart; port <= listenPortEnd && listener == null; port++)
			{
				// This stub listens for TCP connections, while uLink itself carries its traffic
				// over UDP.
				TcpListener candidate = new TcpListener(IPAddress.Any, port);
				try
				{
					candidate.Start();
					listener = candidate;
				}
				catch (SocketException) { }
			}
			if (listener == null)
			{
				Debug.LogError("uLink: no free port from " + listenPortStart + " to " + listenPortEnd);
				return NetworkConnectionError.ConnectionFailed;
			}
			TcpListener accepting = listener;
			new Thread(() => AcceptConnections(accepting)) { IsBackground = true, Name = "uLink listener" }.Start();
			peerType = NetworkPeerType.Server;
			status = NetworkStatus.Connected;
			player = NetworkPlayer.server;
			Network.maxConnections = maxConnections;
			listenPort = ((IPEndPoint)listener.LocalEndpoint).Port;
			MasterServer.Answer(listenPort);
			Broadcast("uLink_OnServerInitialized", null);
			return NetworkConnectionError.NoError;
		}

		static void AcceptConnections(TcpListener accepting)
		{
			try
			{
				while (true)
				{
					TcpClient client = accepting.AcceptTcpClient();
					inbox.Enqueue(() => Accept(accepting, client));
				}
			}
			catch (Exception) { }
		}

		// A newcomer is approved, welcomed, sent what is buffered, and then the server's scripts
		// hear uLink_OnPlayerConnected (what they send it comes after the buffered messages).
		static void Accept(TcpListener accepting, TcpClient client)
		{
			if (accepting != listener || clients.Count >= maxConnections)
			{
				client.Close();
				return;
			}
			Connection connection = new Connection(client, new NetworkPlayer(++lastPlayerID), Received, Lost);
			Broadcast("uLink_OnPlayerApproval", new NetworkPlayerApproval());
			clients.Add(connection);
			connection.Send(Message.Frame(FrameKind.Welcome, w => { w.Write(connection.player.id); w.Write(time); }));
			foreach (Message message in buffered) connection.Send(message.ToFrame());
			Broadcast("uLink_OnPlayerConnected", connection.player);
		}

		// Connecting goes on in the background; the server's welcome makes this peer connected.
		public static NetworkConnectionError Connect(string host, int remotePort)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			peerType = NetworkPeerType.Client;
			status = NetworkStatus.Connecting;
			object attempt = connectAttempt = new object();
			new Thread(() =>
			{
				TcpClient client = new TcpClient();
				try
				{
					if (!client.ConnectAsync(host, remotePort).Wait(ConnectTimeoutMilliseconds)) throw new TimeoutException();
					inbox.Enqueue(() => Opened(attempt, client));
				}
				catch (Exception)
				{
					client.Close();
					inbox.Enqueue(() => { if (attempt == connectAttempt) FailedToConnect(); });
				}
			}) { IsBackground = true, Name = "uLink connect" }.Start();
			return NetworkConnectionError.NoError;
		}

		static void Opened(object attempt, TcpClient client)
		{
			if (attempt == connectAttempt) server = new Connection(client, NetworkPlayer.server, Received, Lost);
			else client.Close();
		}

		static void FailedToConnect()
		{
			Stop();
			Broadcast("uLink_OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
		}

		static void HandleArrived()
		{
			Action handle;
			while (inbox.TryDequeue(out handle))
			{
				try
				{
					handle();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		static void Received(Connection from, byte[] frame)
		{
			if (from != server && !clients.Contains(from)) return;
			BinaryReader reader = new BinaryReader(new MemoryStream(frame));
			switch ((FrameKind)reader.ReadByte())
			{
				case FrameKind.Welcome:
					player = new NetworkPlayer(reader.ReadInt32());
					timeOffset = reader.ReadDouble() - clock.Elapsed.TotalSeconds;
					status = NetworkStatus.Connected;
					Broadcast("uLink_OnConnectedToServer", null);
					break;
				case FrameKind.RPC:
					RPCMessage rpc = new RPCMessage(reader);
					if (isServer) Route(rpc);
					else Execute(rpc);
					break;
				case FrameKind.Instantiate:
					InstantiateMessage instantiate = new InstantiateMessage(reader);
					GameObject prefab = EngineStandIn.FindPrefab(instantiate.prefabName);
					if (prefab == null) Debug.LogError("Network.Instantiate: no prefab named " + instantiate.prefabName);
					else Execute(instantiate, prefab);
					break;
				case FrameKind.Destroy:
					Destroy(new NetworkViewID(reader.ReadInt32()));
					break;
				case FrameKind.Bye:
					Closed(from, NetworkDisconnection.Disconnected);
					break;
			}
		}

		static void Lost(Connection connection) { Closed(connection, NetworkDisconnection.LostConnection); }

		static void Closed(Connection connection, NetworkDisconnection how)
		{
			if (clients.Contains(connection)) CloseConnection(connection.player, false);
			else if (connection == server && status == NetworkStatus.Connecting) FailedToConnect();
			else if (connection == server)
			{
				Stop();
				Broadcast("uLink_OnDisconnectedFromServer", how);
			}
		}

		public static void Disconnect() { DisconnectImmediate(); }

		public static void DisconnectImmediate()
		{
			NetworkPeerType was = peerType;
			bool wasConnected = status == NetworkStatus.Connected;
			if (was == NetworkPeerType.Disconnected) return;
			foreach (Connection client in clients.ToArray()) CloseConnection(client.player, true);
			if (server != null && wasConnected) server.Send(Message.Frame(FrameKind.Bye, w => { }));
			Stop();
			if (was == NetworkPeerType.Server) Broadcast("uLink_OnServerUninitialized", NetworkDisconnection.Disconnected);
			else if (wasConnected) Broadcast("uLink_OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		static void Stop()
		{
			if (server != null) server.Close();
			if (listener != null) listener.Stop();
			MasterServer.StopAnswering();
			server = null;
			listener = null;
			connectAttempt = null;
			peerType = NetworkPeerType.Disconnected;
			status = NetworkStatus.Disconnected;
			player = NetworkPlayer.unassigned;
			buffered.Clear();
		}

		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
			Connection connection = clients.Find(c => c.player == target);
			if (connection == null) return;
			if (sendDisconnectionNotification) connection.Send(Message.Frame(FrameKind.Bye, w => { }));
			connection.Close();
			clients.Remove(connection);
			Broadcast("uLink_OnPlayerDisconnected", target);
		}

		internal static IPEndPoint EndPointOf(NetworkPlayer target)
		{
			Connection connection = target == NetworkPlayer.server && server != null ? server : clients.Find(c => c.player == target);
			return connection != null ? connection.remote : null;
		}

		static void SendToClients(byte[] frame)
		{
			foreach (Connection client in clients) client.Send(frame);
		}

		internal static NetworkViewID NextLocalViewID() { return new NetworkViewID(++lastLocalViewID); }

		internal static void Register(NetworkView view, NetworkViewID viewID)
		{
			Unregister(view);
			view.viewID = viewID;
			views[viewID] = view;
		}

		internal static void Unregister(NetworkView view)
		{
			NetworkView known;
			if (views.TryGetValue(view.viewID, out known) && (object)known == view) views.Remove(view.viewID);
		}

		internal static NetworkView FindView(NetworkViewID viewID)
		{
			NetworkView view;
			return views.TryGetValue(viewID, out view) && view ? view : null;
		}

		internal static void RPC(NetworkView view, string name, RPCMode mode, params object[] args)
		{
			Send(new RPCMessage(view.viewID, name, Encode(args), player, time, (int)mode, NetworkPlayer.unassigned));
		}

		internal static void RPC(NetworkView view, string name, NetworkPlayer target, params object[] args)
		{
			Send(new RPCMessage(view.viewID, name, Encode(args), player, time, -1, target));
		}

		// Offline (and while connecting) the scripts call their *_RPC methods themselves, so an RPC
		// goes nowhere. A client sends its RPCs to the server and runs those to All itself.
		static void Send(RPCMessage message)
		{
			if (status != NetworkStatus.Connected) return;
			if (isServer)
			{
				Route(message);
				return;
			}
			bool toSelf = message.mode == -1 && message.target == player;
			if (!toSelf) server.Send(message.ToFrame());
			if (toSelf || message.mode == (int)RPCMode.All || message.mode == (int)RPCMode.AllBuffered) Execute(message);
		}

		// On the server: an RPC goes on to the clients it is meant for (never back to its sender)
		// before it runs here, so what it sends in turn arrives after it.
		static void Route(RPCMessage message)
		{
			if (message.mode == -1)
			{
				Connection target = clients.Find(c => c.player == message.target);
				if (message.target == player) Execute(message);
				else if (target != null) target.Send(message.ToFrame());
				return;
			}
			RPCMode mode = (RPCMode)message.mode;
			if (mode == RPCMode.AllBuffered) buffered.Add(message);
			if (mode != RPCMode.Server)
			{
				byte[] frame = message.ToFrame();
				foreach (Connection client in clients)
					if (client.player != message.sender) client.Send(frame);
			}
			if (mode != RPCMode.Others || message.sender != player) Execute(message);
		}

		static byte[] Encode(object[] args)
		{
			BitStream stream = new BitStream(false);
			for (int i = 0; i < args.Length; i++)
				stream.WriteValue(args[i], args[i] != null ? args[i].GetType() : typeof(string));
			return stream.GetBytes();
		}

		// Runs the named [RPC] method of each script on the view's GameObject, its arguments read
		// back from the message; a trailing NetworkMessageInfo parameter gets the sender.
		static void Execute(RPCMessage message)
		{
			NetworkView view = FindView(message.viewID);
			if (view == null)
			{
				Debug.LogWarning("RPC " + message.name + " for an unknown " + message.viewID);
				return;
			}
			bool found = false;
			foreach (UnityEngine.MonoBehaviour script in view.GetComponents<UnityEngine.MonoBehaviour>())
			{
				MethodInfo method = FindRPC(script.GetType(), message.name);
				if (method == null) continue;
				found = true;
				ParameterInfo[] parameters = method.GetParameters();
				object[] values = new object[parameters.Length];
				BitStream stream = new BitStream(message.args);
				for (int i = 0; i < parameters.Length; i++)
					values[i] = i == parameters.Length - 1 && parameters[i].ParameterType == typeof(NetworkMessageInfo)
						? new NetworkMessageInfo(message.sender, message.timestamp)
						: stream.ReadValue(parameters[i].ParameterType);
				Messages.Invoke(script, method, values);
			}
			if (!found) Debug.LogError("RPC " + message.name + " has no [RPC] method on " + view.name);
		}

		// Looked up once for each script type and name (null when the type has none).
		static MethodInfo FindRPC(Type type, string name)
		{
			MethodInfo method;
			if (!rpcMethods.TryGetValue((type, name), out method)) rpcMethods[(type, name)] = method = SearchRPC(type, name);
			return method;
		}

		static MethodInfo SearchRPC(Type type, string name)
		{
			for (Type t = type; t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.IsDefined(typeof(RPC), true)) return m;
			return null;
		}

		public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation, NetworkGroup group, params object[] initialData)
		{
			return Instantiate(player, prefab, position, rotation, group, initialData);
		}

		// The copy's views get ids allocated here; uLink_OnNetworkInstantiate tells its scripts. A
		// server sends the instantiate to its clients and keeps it for those who join later.
		public static GameObject Instantiate(NetworkPlayer owner, GameObject prefab, Vector3 position, Quaternion rotation, NetworkGroup group, params object[] initialData)
		{
			InstantiateMessage message = new InstantiateMessage(new NetworkViewID(lastAllocatedViewID + 1), owner, prefab.name, position, rotation, Encode(initialData), player, time);
			lastAllocatedViewID += prefab.GetComponentsInChildren<NetworkView>(true).Length;
			if (isServer)
			{
				buffered.Add(message);
				SendToClients(message.ToFrame());
			}
			return Execute(message, prefab);
		}

		static GameObject Execute(InstantiateMessage message, GameObject prefab)
		{
			GameObject copy = (GameObject)UnityEngine.Object.Instantiate(prefab, message.position, message.rotation);
			NetworkView[] copyViews = copy.GetComponentsInChildren<NetworkView>(true);
			for (int i = 0; i < copyViews.Length; i++)
			{
				Register(copyViews[i], new NetworkViewID(message.viewID.id + i));
				copyViews[i].owner = message.owner;
				copyViews[i].initialData = new BitStream(message.initialData);
			}
			copy.SendMessage("uLink_OnNetworkInstantiate", new NetworkMessageInfo(message.sender, message.timestamp), SendMessageOptions.DontRequireReceiver);
			return copy;
		}

		// On a server the clients destroy their copies too, and the object's buffered instantiate
		// and RPCs are dropped, so players who join later never see it.
		public static void Destroy(GameObject gameObject)
		{
			NetworkView view = gameObject.GetComponent<NetworkView>();
			if (isServer && view != null)
			{
				foreach (NetworkView destroyed in gameObject.GetComponentsInChildren<NetworkView>(true))
					buffered.RemoveAll(m => m.viewID == destroyed.viewID);
				SendToClients(Message.Frame(FrameKind.Destroy, w => w.Write(view.viewID.id)));
			}
			UnityEngine.Object.Destroy(gameObject);
		}

		public static void Destroy(NetworkViewID viewID)
		{
			NetworkView view = FindView(viewID);
			if (view != null) Destroy(view.gameObject);
		}

		public static void DestroyPlayerObjects(NetworkPlayer target)
		{
			foreach (NetworkView view in new List<NetworkView>(views.Values))
				if (view && view.owner == target && view.viewID.id > FirstAllocatedViewID) Destroy(view.gameObject);
		}

		public static void RemoveRPCs(NetworkViewID viewID) { buffered.RemoveAll(m => m is RPCMessage && m.viewID == viewID); }
		public static void RemoveRPCs(NetworkPlayer target) { buffered.RemoveAll(m => m is RPCMessage && m.sender == target); }
		public static void RemoveAllRPCs() { buffered.RemoveAll(m => m is RPCMessage); }
		public static void RemoveInstantiate(NetworkViewID viewID) { buffered.RemoveAll(m => m is InstantiateMessage && m.viewID == viewID); }

		// The uLink_On... callbacks go to every script of every active GameObject, as SendMessage.
		static void Broadcast(string name, object value)
		{
			HashSet<GameObject> sent = new HashSet<GameObject>();
			foreach (UnityEngine.MonoBehaviour script in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
				if (script && sent.Add(script.gameObject)) script.gameObject.SendMessage(name, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
