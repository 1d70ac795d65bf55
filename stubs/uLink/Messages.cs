// Stand-in for uLink's messages: what one peer sends another. An RPC is a view id, a method name
// and its arguments serialised through BitStream; an instantiate names the prefab to copy. On the
// wire each is one frame: a kind byte, then its fields.
using System.IO;
using UnityEngine;

namespace uLink
{
	internal enum FrameKind : byte { Welcome, RPC, Instantiate, Destroy, Bye }

	internal abstract class Message
	{
		public readonly NetworkViewID viewID;
		public readonly NetworkPlayer sender;
		public readonly double timestamp;

		protected Message(NetworkViewID viewID, NetworkPlayer sender, double timestamp)
		{
			this.viewID = viewID;
			this.sender = sender;
			this.timestamp = timestamp;
		}

		// Reads the header that WriteHeader wrote.
		protected Message(BinaryReader r) : this(new NetworkViewID(r.ReadInt32()), new NetworkPlayer(r.ReadInt32()), r.ReadDouble()) { }

		public abstract byte[] ToFrame();

		internal static byte[] Frame(FrameKind kind, System.Action<BinaryWriter> write)
		{
			MemoryStream data = new MemoryStream();
			using (BinaryWriter writer = new BinaryWriter(data))
			{
				writer.Write((byte)kind);
				write(writer);
			}
			return data.ToArray();
		}

		protected void WriteHeader(BinaryWriter w)
		{
			w.Write(viewID.id);
			w.Write(sender.id);
			w.Write(timestamp);
		}

		protected static byte[] ReadBytes(BinaryReader r) { return r.ReadBytes(r.ReadInt32()); }

		protected static void WriteBytes(BinaryWriter w, byte[] bytes)
		{
			w.Write(bytes.Length);
			w.Write(bytes);
		}
	}

	// mode is the RPCMode, or -1 for the one player named by target.
	internal class RPCMessage : Message
	{
		public readonly string name;
		public readonly byte[] args;
		public readonly int mode;
		public readonly NetworkPlayer target;

		public RPCMessage(NetworkViewID viewID, string name, byte[] args, NetworkPlayer sender, double timestamp, int mode, NetworkPlayer target)
			: base(viewID, sender, timestamp)
		{
			this.name = name;
			this.args = args;
			this.mode = mode;
			this.target = target;
		}

		public override byte[] ToFrame()
		{
			return Frame(FrameKind.RPC, w => { WriteHeader(w); w.Write(name); WriteBytes(w, args); w.Write(mode); w.Write(target.id); });
		}

		public RPCMessage(BinaryReader r) : base(r)
		{
			name = r.ReadString();
			args = ReadBytes(r);
			mode = r.ReadInt32();
			target = new NetworkPlayer(r.ReadInt32());
		}
	}

	internal class InstantiateMessage : Message
	{
		public readonly NetworkPlayer owner;
		public readonly string prefabName;
		public readonly Vector3 position;
		public readonly Quaternion rotation;
		public readonly byte[] initialData;

		public InstantiateMessage(NetworkViewID viewID, NetworkPlayer owner, string prefabName, Vector3 position, Quaternion rotation, byte[] initialData, NetworkPlayer sender, double timestamp)
			: base(viewID, sender, timestamp)
		{
			this.owner = owner;
			this.prefabName = prefabName;
			this.position = position;
			this.rotation = rotation;
			this.initialData = initialData;
		}

		public override byte[] ToFrame()
		{
			return Frame(FrameKind.Instantiate, w =>
			{
				WriteHeader(w);
				w.Write(owner.id);
				w.Write(prefabName);
				BitStream pose = new BitStream(false);
				pose.WriteVector3(position);
				pose.WriteQuaternion(rotation);
				WriteBytes(w, pose.GetBytes());
				WriteBytes(w, initialData);
			});
		}

		public InstantiateMessage(BinaryReader r) : base(r)
		{
			owner = new NetworkPlayer(r.ReadInt32());
			prefabName = r.ReadString();
			BitStream pose = new BitStream(ReadBytes(r));
			position = pose.ReadVector3();
			rotation = pose.ReadQuaternion();
			initialData = ReadBytes(r);
		}
	}
}
