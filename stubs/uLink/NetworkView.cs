// Stand-in for uLink.NetworkView: the component that gives its GameObject a view id, an owner and
// the RPCs to the [RPC] methods of the scripts beside it.
using System;
using UnityEngine;

namespace uLink
{
	public class NetworkView : UnityEngine.MonoBehaviour
	{
		public NetworkViewID viewID { get; internal set; }
		public NetworkPlayer owner { get; internal set; } = NetworkPlayer.unassigned;
		public BitStream initialData { get; internal set; }

		public bool isMine { get { return owner == Network.player; } }
		public bool hasAuthority { get { return isMine; } }

		// A view made in the scene or copied by Object.Instantiate gets a local id; a copy keeps
		// the id that Network.Instantiate gave it.
		void Awake()
		{
			if (Find(viewID) != this) Network.Register(this, Network.NextLocalViewID());
		}

		void OnDestroy() { Network.Unregister(this); }

		public static NetworkView Find(NetworkViewID viewID) { return Network.FindView(viewID); }

		public void RPC(string rpcName, RPCMode mode, params object[] args) { Network.RPC(this, rpcName, mode, args); }
		public void RPC<T>(string rpcName, RPCMode mode, T arg) { Network.RPC(this, rpcName, mode, arg); }
		public void RPC(string rpcName, NetworkPlayer target, params object[] args) { Network.RPC(this, rpcName, target, args); }
	}
}
