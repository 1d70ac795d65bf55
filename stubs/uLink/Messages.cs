// Stand-in for uLink's messages: what one peer sends another. An RPC is a view id, a method name
// and its arguments serialised through BitStream; an instantiate names the prefab to copy.
using UnityEngine;

namespace uLink
{
	internal class RPCMessage
	{
		public readonly NetworkViewID viewID;
		public readonly string name;
		public readonly byte[] args;
		public readonly NetworkPlayer sender;
		public readonly double timestamp;

		public RPCMessage(NetworkViewID viewID, string name, byte[] args, NetworkPlayer sender, double timestamp)
		{
			this.viewID = viewID;
			this.name = name;
			this.args = args;
			this.sender = sender;
			this.timestamp = timestamp;
		}
	}

	internal class InstantiateMessage
	{
		public readonly NetworkViewID viewID;
		public readonly NetworkPlayer owner;
		public readonly string prefabName;
		public readonly Vector3 position;
		public readonly Quaternion rotation;
		public readonly byte[] initialData;
		public readonly NetworkPlayer sender;
		public readonly double timestamp;

		public InstantiateMessage(NetworkViewID viewID, NetworkPlayer owner, string prefabName, Vector3 position, Quaternion rotation, byte[] initialData, NetworkPlayer sender, double timestamp)
		{
			this.viewID = viewID;
			this.owner = owner;
			this.prefabName = prefabName;
			this.position = position;
			this.rotation = rotation;
			this.initialData = initialData;
			this.sender = sender;
			this.timestamp = timestamp;
		}
	}
}
