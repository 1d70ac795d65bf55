/*
 * Registers bitstream and JSON codecs with uLink and Jboy, and supplies JSON codec methods for
 * engine value types, AccountID, string-to-JsonObject pairs and dictionaries. Each JSON codec
 * writes an object or array with fixed property names in a fixed order, and its reader reads the
 * same names back in that order, so both halves must change together. Init must run before any of
 * the registered types are serialized, and calling it again has no effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using uLink;
using uLobby;
using Jboy;


public static class SerializationHelper
{
	private static bool initialized = false;
	
	public static void Init()
	{
		// The flag is set only after all registrations succeed, so if one throws, a later call
		// repeats the whole registration.
		if(initialized)
			return;
		
		// The three track element types share TrackElementData's bitstream methods, and likewise
		// its JSON methods below.
		BitStreamCodec.Add<TrackElementData>(TrackElementData.DeserializeBitstream, TrackElementData.SerializeBitstream);
		BitStreamCodec.Add<TrackElementGeneratedData>(TrackElementData.DeserializeBitstream, TrackElementData.SerializeBitstream);
		BitStreamCodec.Add<TrackElementPrefabData>(TrackElementData.DeserializeBitstream, TrackElementData.SerializeBitstream);
		
		Json.AddCodec<TrackData>(TrackData.DeserializeJson, TrackData.SerializeJson);
		Json.AddCodec<EnvironmentObjectData>(EnvironmentObjectData.DeserializeJson, EnvironmentObjectData.SerializeJson);
		Json.AddCodec<TrackElementData>(TrackElementData.DerializeJson, TrackElementData.SerializeJson);
		Json.AddCodec<TrackElementGeneratedData>(TrackElementData.DerializeJson, TrackElementData.SerializeJson);
		Json.AddCodec<TrackElementPrefabData>(TrackElementData.DerializeJson, TrackElementData.SerializeJson);
		Json.AddCodec<Quaternion>(Quaternion_DeserializeJson, Quaternion_SerializeJson);
		Json.AddCodec<Vector3>(Vector3_DeserializeJson, Vector3_SerializeJson);
		Json.AddCodec<Color>(Color_DeserializeJson, Color_SerializeJson);
		
		Debug.Log(Console.Format(ConsoleMessageType.Database, "Serialization Codecs successfully initialized"));
		
		initialized = true;
		
	}

	////// uLobby.AccountID support
	#region AccountID
	public static void AccountID_SerializeJson(JsonWriter writer, object o)
	{
		// Stored as an object with a single linkedAccountId string property.
		AccountID		id = (AccountID) o;
		writer.WriteObjectStart();
		writer.WritePropertyName("linkedAccountId");
		writer.WriteString(id.value);
		writer.WriteObjectEnd();
	}

	public static object AccountID_DeserializeJson(JsonReader reader)
	{
		string			linkedAccountId;
		reader.ReadObjectStart();
		reader.ReadPropertyName("linkedAccountId");
		linkedAccountId = reader.ReadString();
		reader.ReadObjectEnd();
		return new AccountID(linkedAccountId);
	}

	#endregion

	#region KeyValuePair, Dictionary

	public static void StringJsonObjectKeyValuePair_SerializeJson(JsonWriter writer, object o)
	{
		// The value is written as a whole JSON tree and read back below as a tree converted to an
		// object.
		KeyValuePair<string, JsonObject> kv = (KeyValuePair<string, JsonObject>) o;
		writer.WriteObjectStart();
		writer.WritePropertyName("key");
		writer.WriteString(kv.Key);
		writer.WritePropertyName("value");
		kv.Value.WriteTree(writer);
		writer.WriteObjectEnd();
	}

	public static object StringJsonObjectKeyValuePair_DeserializeJson(JsonReader reader)
	{
		string key;
		JsonObject value;
		reader.ReadObjectStart();
		reader.ReadPropertyName("key");
		key = reader.ReadString();
		reader.ReadPropertyName("value");
		value = JsonTree.ReadTree(reader).AsObject;
		reader.ReadObjectEnd();
		return new KeyValuePair<string, JsonObject>(key, value);
	}
	
	/// <summary>
	/// A dictionary is written as an array of key/value pairs, each through Json.WriteObject, so
	/// KeyValuePair&lt;KT, VT&gt; needs a codec of its own, such as the string/JsonObject pair
	/// methods above.
	/// </summary>
	public static void Dictionary_SerializeJson<KT, VT>(JsonWriter writer, object o)
	{
		Dictionary<KT, VT> dictionary = (Dictionary<KT, VT>) o;
		writer.WriteArrayStart();
		foreach(KeyValuePair<KT, VT> kv in dictionary)
			Json.WriteObject(kv, writer);
		writer.WriteArrayEnd();
	}
	
	public static object Dictionary_DeserializeJson<KT, VT>(JsonReader reader)
	{
		Dictionary<KT, VT> dictionary = new Dictionary<KT, VT>();
		reader.ReadArrayStart();
		// Reads pairs until the closing bracket; a repeated key makes Dictionary.Add throw.
		while(!reader.TryReadArrayEnd())
		{
			KeyValuePair<KT, VT> kv = Json.ReadObject<KeyValuePair<KT, VT>>(reader);
			dictionary.Add(kv.Key, kv.Value);
		}
		return dictionary;
	}
	
	#endregion

	#region Quaternion, Vector3, Vector2
	public static void Quaternion_SerializeJson(JsonWriter writer, object o)
	{
		Quaternion v = (Quaternion) o;
		writer.WriteObjectStart();
		writer.WritePropertyName("x");
		// Components are widened to double for writing and narrowed back to float when read.
		writer.WriteNumber((double) v.x);
		writer.WritePropertyName("y");
		writer.WriteNumber((double) v.y);
		writer.WritePropertyName("z");
		writer.WriteNumber((double) v.z);
		writer.WritePropertyName("w");
		writer.WriteNumber((double) v.w);
		writer.WriteObjectEnd();
	}
		
	public static object Quaternion_DeserializeJson(JsonReader reader)
	{
		// Starts from all zeros, and each component is then overwritten from the reader.
		Quaternion v = new Quaternion(0, 0, 0, 0);
		reader.ReadObjectStart();
		reader.ReadPropertyName("x");
		v.x = (float) reader.ReadNumber();
		reader.ReadPropertyName("y");
		v.y = (float) reader.ReadNumber();
		reader.ReadPropertyName("z");
		v.z = (float) reader.ReadNumber();
		reader.ReadPropertyName("w");
		v.w = (float) reader.ReadNumber();
		reader.ReadObjectEnd();
		return v;
	}

	public static void Vector3_SerializeJson(JsonWriter writer, object o)
	{
		Vector3 v = (Vector3) o;
		writer.WriteObjectStart();
		writer.WritePropertyName("x");
		writer.WriteNumber((double) v.x);
		writer.WritePropertyName("y");
		writer.WriteNumber((double) v.y);
		writer.WritePropertyName("z");
		writer.WriteNumber((double) v.z);
		writer.WriteObjectEnd();
	}
		
	public static object Vector3_DeserializeJson(JsonReader reader)
	{
		Vector3 v; v = new Vector3(); // WORKAROUND: Vector3's default constructor (ie. o Vector3()) won't get called (bug?)
		reader.ReadObjectStart();
		reader.ReadPropertyName("x");
		v.x = (float) reader.ReadNumber();
		reader.ReadPropertyName("y");
		v.y = (float) reader.ReadNumber();
		reader.ReadPropertyName("z");
		v.z = (float) reader.ReadNumber();
		reader.ReadObjectEnd();
		return v;
	}

	public static void Color_SerializeJson(JsonWriter writer, object o)
	{
		Color v = (Color) o;
		writer.WriteObjectStart();
		writer.WritePropertyName("r");
		writer.WriteNumber((double) v.r);
		writer.WritePropertyName("g");
		writer.WriteNumber((double) v.g);
		writer.WritePropertyName("b");
		writer.WriteNumber((double) v.b);
		writer.WritePropertyName("a");
		writer.WriteNumber((double) v.a);
		writer.WriteObjectEnd();
	}
		
	public static object Color_DeserializeJson(JsonReader reader)
	{
		// Alpha is written and read like the other channels, so a color keeps its transparency
		// through JSON.
		Color v = new Color(0, 0, 0, 0);
		reader.ReadObjectStart();
		reader.ReadPropertyName("r");
		v.r = (float) reader.ReadNumber();
		reader.ReadPropertyName("g");
		v.g = (float) reader.ReadNumber();
		reader.ReadPropertyName("b");
		v.b = (float) reader.ReadNumber();
		reader.ReadPropertyName("a");
		v.a = (float) reader.ReadNumber();
		reader.ReadObjectEnd();
		return v;
	}
	
	#endregion
	
	#region bitstream
	/// <summary>
	/// Reads one string from the stream's current position; StringToBitstream is the counterpart,
	/// writing a single string into a new stream.
	/// </summary>
	public static string BitstreamToString(uLink.BitStream stream)
	{
		return stream.ReadString();
	}
	
	public static uLink.BitStream StringToBitstream(string str)
	{
		uLink.BitStream stream = new uLink.BitStream(false);
		stream.WriteString(str);
		return stream;
	}
	#endregion
	
} // class
