// Stand-in for uLink (networking library): the value types and enums the scripts use.
using System;
using System.Net;

namespace uLink
{
	public enum NetworkPeerType { Disconnected, Server, Client }

	public enum NetworkStatus { Disconnected, Connecting, Connected, Disconnecting }

	public enum NetworkDisconnection { Disconnected, LostConnection }

	public enum NetworkConnectionError { NoError, ConnectionFailed, AlreadyConnectedToAnotherServer }

	public enum RPCMode { Server, Others, All, AllBuffered }

	public struct NetworkPlayer : IEquatable<NetworkPlayer>
	{
		internal readonly int id;

		internal NetworkPlayer(int id) { this.id = id; }

		public static NetworkPlayer unassigned { get { return new NetworkPlayer(-1); } }
		public static NetworkPlayer server { get { return new NetworkPlayer(0); } }

		// The far end of the connection to that player; this peer itself is at its loopback address.
		public string ipAddress
		{
			get
			{
				IPEndPoint remote = Network.EndPointOf(this);
				return remote != null ? remote.Address.ToString() : IPAddress.Loopback.ToString();
			}
		}
		public int port
		{
			get
			{
				IPEndPoint remote = Network.EndPointOf(this);
				return remote != null ? remote.Port : Network.listenPort;
			}
		}

		public static bool operator ==(NetworkPlayer lhs, NetworkPlayer rhs) { return lhs.id == rhs.id; }
		public static bool operator !=(NetworkPlayer lhs, NetworkPlayer rhs) { return lhs.id != rhs.id; }
		public bool Equals(NetworkPlayer other) { return id == other.id; }
		public override bool Equals(object obj) { return obj is NetworkPlayer && Equals((NetworkPlayer)obj); }
		public override int GetHashCode() { return id; }
		public override string ToString() { return id.ToString(); }
	}

	public struct NetworkViewID : IEquatable<NetworkViewID>
	{
		internal readonly int id;

		internal NetworkViewID(int id) { this.id = id; }

		public static bool operator ==(NetworkViewID lhs, NetworkViewID rhs) { return lhs.id == rhs.id; }
		public static bool operator !=(NetworkViewID lhs, NetworkViewID rhs) { return lhs.id != rhs.id; }
		public bool Equals(NetworkViewID other) { return id == other.id; }
		public override bool Equals(object obj) { return obj is NetworkViewID && Equals((NetworkViewID)obj); }
		public override int GetHashCode() { return id; }
		public override string ToString() { return "ViewID " + id; }
	}

	public struct NetworkGroup
	{
		internal readonly int id;

		NetworkGroup(int id) { this.id = id; }

		public static NetworkGroup Unassigned { get { return new NetworkGroup(0); } }

		public static implicit operator NetworkGroup(int id) { return new NetworkGroup(id); }
	}

	public struct NetworkMessageInfo
	{
		public readonly NetworkPlayer sender;
		public readonly double timestamp;

		internal NetworkMessageInfo(NetworkPlayer sender, double timestamp)
		{
			this.sender = sender;
			this.timestamp = timestamp;
		}
	}

	// Sent with uLink_OnPlayerApproval when a player connects.
	public class NetworkPlayerApproval { }
}
