/*
 * Holds the track element data for a piece built from a predefined prefab, identified by its
 * prefab type. The constructor copies the start and end shapes from that prefab's definition, so
 * Track.definitions must be available when it runs. The static methods store the type as an
 * integer, either in JSON or in a network bitstream.
 */
using UnityEngine;
using uLink;
using System.Collections.Generic;
using Jboy;

public class TrackElementPrefabData : TrackElementData {
	
	public TrackPrefabType prefabType;
	
	public TrackElementPrefabData() {}
	
	public TrackElementPrefabData(TrackPrefabType type, Vector3 pos, Quaternion rot, TrackDirection direction) : this(type, pos, rot, direction, new List<TrackAttachmentType>()) { }
	
	/// <summary>
	/// A null attachments list is accepted and adds nothing to the inherited list.
	/// </summary>
	public TrackElementPrefabData(TrackPrefabType type, Vector3 pos, Quaternion rot, TrackDirection direction, List<TrackAttachmentType> attachments) : base(pos, rot) {
		this.prefabType = type;
		this.direction = direction;
		TrackPrefabDefinition prefab = Track.definitions.GetPrefab(type);
		startShape = prefab.startShape;
		endShape = prefab.endShape;
		if(attachments != null)
		this.attachments.AddRange(attachments);
	}
	
	public static void SerializeJson_Internal(JsonWriter writer, object o)
	{
		var v = ((TrackElementPrefabData)o);
		writer.WritePropertyName("prefabType");
		writer.WriteNumber((int)v.prefabType);
	}
	
	public static object DeserializeJson_Internal(JsonReader reader, object o)
	{
		var v = ((TrackElementPrefabData)o);		
		reader.ReadPropertyName("prefabType");
		// The number goes through int to reach the enum, matching the int that
		// SerializeJson_Internal writes.
		v.prefabType = (TrackPrefabType)(int)reader.ReadNumber();
		return v;
	}
	
	public static void SerializeBitstream_Internal(BitStream stream, object value, params object[] codecOptions)
	{
		var v = ((TrackElementPrefabData)value);
		stream.WriteInt32((int)v.prefabType);
	}
	
	public static void DeserializeBitstream_Internal(BitStream stream, object value, params object[] codecOptions)
	{
		var v = ((TrackElementPrefabData)value);
		
		v.prefabType = (TrackPrefabType)stream.ReadInt32();
		
	}
	
}
