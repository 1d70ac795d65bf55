// Stand-in for uLink.Network: one process is one peer. Its state, view ids, RPCs (by method name
// to the [RPC] methods beside a NetworkView), buffered RPCs, instantiate records and the
// uLink_On... callbacks to every active script. RPCs and instantiates are messages (view id,
// name, BitStream arguments) that this peer runs itself; no transport to other processes yet,
// so a server runs on its own and Connect fails.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace uLink
{
	public static class Network
	{
		// View ids from Network.Instantiate (allocated by the server) lie above the local ones.
		const int FirstAllocatedViewID = 1 << 20;

		static readonly Stopwatch clock = Stopwatch.StartNew();
		static readonly Dictionary<NetworkViewID, NetworkView> views = new Dictionary<NetworkViewID, NetworkView>();
		static readonly List<NetworkPlayer> connected = new List<NetworkPlayer>();
		static readonly List<RPCMessage> bufferedRPCs = new List<RPCMessage>();
		static readonly List<InstantiateMessage> bufferedInstantiates = new List<InstantiateMessage>();
		static int lastLocalViewID;
		static int lastAllocatedViewID = FirstAllocatedViewID;

		public static string licenseKey { get; set; }
		public static NetworkPeerType peerType { get; private set; }
		public static NetworkStatus status { get; private set; }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get; private set; } = NetworkPlayer.unassigned;
		public static NetworkPlayer[] connections { get { return connected.ToArray(); } }
		public static int listenPort { get; private set; }
		public static int maxConnections { get; private set; }
		public static double time { get { return clock.Elapsed.TotalSeconds; } }

		public static NetworkConnectionError InitializeServer(int maxConnections, int listenPort)
		{
			return InitializeServer(maxConnections, listenPort, listenPort);
		}

		public static NetworkConnectionError InitializeServer(int maxConnections, int listenPortStart, int listenPortEnd)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			peerType = NetworkPeerType.Server;
			status = NetworkStatus.Connected;
			player = NetworkPlayer.server;
			Network.maxConnections = maxConnections;
			listenPort = listenPortStart;
			Broadcast("uLink_OnServerInitialized", null);
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string host, int remotePort)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			Broadcast("uLink_OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect() { DisconnectImmediate(); }

		public static void DisconnectImmediate()
		{
			NetworkPeerType was = peerType;
			if (was == NetworkPeerType.Disconnected) return;
			foreach (NetworkPlayer p in connections) CloseConnection(p, true);
			peerType = NetworkPeerType.Disconnected;
			status = NetworkStatus.Disconnected;
			player = NetworkPlayer.unassigned;
			bufferedRPCs.Clear();
			bufferedInstantiates.Clear();
			Broadcast(was == NetworkPeerType.Server ? "uLink_OnServerUninitialized" : "uLink_OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
			if (connected.Remove(target)) Broadcast("uLink_OnPlayerDisconnected", target);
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

		// Offline the scripts call their *_RPC methods themselves, so an RPC goes nowhere.
		internal static void RPC(NetworkView view, string name, RPCMode mode, Type[] types, params object[] args)
		{
			if (peerType == NetworkPeerType.Disconnected) return;
			RPCMessage message = new RPCMessage(view.viewID, name, Encode(types, args), player, time);
			if (mode == RPCMode.AllBuffered && isServer) bufferedRPCs.Add(message);
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && isServer)) Execute(message);
		}

		internal static void RPC(NetworkView view, string name, NetworkPlayer target, Type[] types, params object[] args)
		{
			if (peerType == NetworkPeerType.Disconnected) return;
			if (target == player) Execute(new RPCMessage(view.viewID, name, Encode(types, args), player, time));
		}

		static byte[] Encode(Type[] types, object[] args)
		{
			BitStream stream = new BitStream(false);
			for (int i = 0; i < args.Length; i++)
				stream.WriteValue(args[i], types != null ? types[i] : args[i] != null ? args[i].GetType() : typeof(string));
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
				try
				{
					method.Invoke(script, values);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
			}
			if (!found) Debug.LogError("RPC " + message.name + " has no [RPC] method on " + view.name);
		}

		static MethodInfo FindRPC(Type type, string name)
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

		// The copy's views get ids allocated here; uLink_OnNetworkInstantiate tells its scripts.
		public static GameObject Instantiate(NetworkPlayer owner, GameObject prefab, Vector3 position, Quaternion rotation, NetworkGroup group, params object[] initialData)
		{
			InstantiateMessage message = new InstantiateMessage(new NetworkViewID(lastAllocatedViewID + 1), owner, prefab.name, position, rotation, Encode(null, initialData), player, time);
			lastAllocatedViewID += prefab.GetComponentsInChildren<NetworkView>(true).Length;
			if (isServer) bufferedInstantiates.Add(message);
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

		public static void Destroy(GameObject gameObject) { UnityEngine.Object.Destroy(gameObject); }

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

		public static void RemoveRPCs(NetworkViewID viewID) { bufferedRPCs.RemoveAll(m => m.viewID == viewID); }
		public static void RemoveRPCs(NetworkPlayer target) { bufferedRPCs.RemoveAll(m => m.sender == target); }
		public static void RemoveAllRPCs() { bufferedRPCs.Clear(); }
		public static void RemoveInstantiate(NetworkViewID viewID) { bufferedInstantiates.RemoveAll(m => m.viewID == viewID); }

		// The uLink_On... callbacks go to every script of every active GameObject, as SendMessage.
		static void Broadcast(string name, object value)
		{
			HashSet<GameObject> sent = new HashSet<GameObject>();
			foreach (UnityEngine.MonoBehaviour script in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
				if (script && sent.Add(script.gameObject)) script.gameObject.SendMessage(name, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
