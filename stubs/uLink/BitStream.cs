// Stand-in for uLink's BitStream and BitStreamCodec: the byte stream that RPC arguments and
// instantiate data travel in, with the codecs that the scripts register for their own types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace uLink
{
	public class BitStream
	{
		readonly MemoryStream data;
		readonly BinaryWriter writer;
		readonly BinaryReader reader;
		long readPosition;

		/// <summary>
		/// The isTypeSafe argument is ignored in this stub, so no type information goes into the
		/// stream and a value read as the wrong type is not caught; uLink includes that type
		/// information when the flag is true.
		/// </summary>
		public BitStream(bool isTypeSafe) : this(new byte[0]) { }

		internal BitStream(byte[] bytes)
		{
			data = new MemoryStream();
			data.Write(bytes, 0, bytes.Length);
			writer = new BinaryWriter(data, Encoding.UTF8, true);
			reader = new BinaryReader(data, Encoding.UTF8, true);
		}

		internal byte[] GetBytes() { return data.ToArray(); }

		BinaryWriter W { get { data.Position = data.Length; return writer; } }

		BinaryReader R
		{
			get
			{
				if (readPosition >= data.Length) throw new EndOfStreamException("BitStream: nothing left to read");
				data.Position = readPosition;
				return reader;
			}
		}

		T Done<T>(T value) { readPosition = data.Position; return value; }

		public void WriteInt32(int value) { W.Write(value); }
		public void WriteSingle(float value) { W.Write(value); }
		public void WriteBoolean(bool value) { W.Write(value); }
		public void WriteString(string value)
		{
			W.Write(value != null);
			if (value != null) writer.Write(value);
		}
		public void WriteVector3(Vector3 value) { WriteSingle(value.x); WriteSingle(value.y); WriteSingle(value.z); }
		public void WriteQuaternion(Quaternion value) { WriteSingle(value.x); WriteSingle(value.y); WriteSingle(value.z); WriteSingle(value.w); }

		public int ReadInt32() { return Done(R.ReadInt32()); }
		public float ReadSingle() { return Done(R.ReadSingle()); }
		public bool ReadBoolean() { return Done(R.ReadBoolean()); }
		public string ReadString() { return ReadBoolean() ? Done(R.ReadString()) : null; }
		public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
		public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }

		public void Write<T>(T value, params object[] codecOptions) { WriteValue(value, typeof(T), codecOptions); }
		public T Read<T>(params object[] codecOptions) { return (T)ReadValue(typeof(T), codecOptions); }

		// A value of a registered type goes through its codec; enums go as their int32 value.
		internal void WriteValue(object value, Type type, params object[] codecOptions)
		{
			BitStreamCodec codec = BitStreamCodec.Find(value != null ? value.GetType() : type) ?? BitStreamCodec.Find(type);
			if (codec != null) codec.serializer(this, value, codecOptions);
			else if (type.IsEnum) WriteInt32(Convert.ToInt32(value));
			else if (type == typeof(int)) WriteInt32((int)value);
			else if (type == typeof(float)) WriteSingle((float)value);
			else if (type == typeof(bool)) WriteBoolean((bool)value);
			else if (type == typeof(string)) WriteString((string)value);
			else if (type == typeof(Vector3)) WriteVector3((Vector3)value);
			else if (type == typeof(Quaternion)) WriteQuaternion((Quaternion)value);
			else if (type == typeof(NetworkViewID)) WriteInt32(((NetworkViewID)value).id);
			else if (type == typeof(NetworkPlayer)) WriteInt32(((NetworkPlayer)value).id);
			else throw new ArgumentException("BitStream: no codec for " + type);
		}

		internal object ReadValue(Type type, params object[] codecOptions)
		{
			BitStreamCodec codec = BitStreamCodec.Find(type);
			if (codec != null) return codec.deserializer(this, codecOptions);
			if (type.IsEnum) return Enum.ToObject(type, ReadInt32());
			if (type == typeof(int)) return ReadInt32();
			if (type == typeof(float)) return ReadSingle();
			if (type == typeof(bool)) return ReadBoolean();
			if (type == typeof(string)) return ReadString();
			if (type == typeof(Vector3)) return ReadVector3();
			if (type == typeof(Quaternion)) return ReadQuaternion();
			if (type == typeof(NetworkViewID)) return new NetworkViewID(ReadInt32());
			if (type == typeof(NetworkPlayer)) return new NetworkPlayer(ReadInt32());
			throw new ArgumentException("BitStream: no codec for " + type);
		}
	}

	public class BitStreamCodec
	{
		public delegate object Deserializer(BitStream stream, params object[] codecOptions);
		public delegate void Serializer(BitStream stream, object value, params object[] codecOptions);

		static readonly Dictionary<Type, BitStreamCodec> codecs = new Dictionary<Type, BitStreamCodec>();

		internal readonly Deserializer deserializer;
		internal readonly Serializer serializer;

		BitStreamCodec(Deserializer deserializer, Serializer serializer)
		{
			this.deserializer = deserializer;
			this.serializer = serializer;
		}

		public static void Add<T>(Deserializer deserializer, Serializer serializer)
		{
			codecs[typeof(T)] = new BitStreamCodec(deserializer, serializer);
		}

		internal static BitStreamCodec Find(Type type)
		{
			BitStreamCodec codec;
			return codecs.TryGetValue(type, out codec) ? codec : null;
		}
	}
}
