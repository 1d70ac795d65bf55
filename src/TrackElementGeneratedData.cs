/*
 * Holds the track element data for a procedurally shaped piece: the angle, slope, torque and
 * length it was built from. Both full constructors use one shape as both start and end shape, and
 * the shorter one passes an empty attachment list. The four static methods write and read these
 * four values, either as named JSON properties or as singles in a network bitstream. Only the
 * fields declared here are handled by them.
 */
using UnityEngine;
using uLink;
using System.Collections.Generic;
using Jboy;

public class TrackElementGeneratedData : TrackElementData {
	
	public float angle;
	public float slope;
	public float torque;
	public float length;
	
	public TrackElementGeneratedData() {}
	
	public TrackElementGeneratedData(float angle, float slope,  float torque, float length,TrackShapeType shape,
									 Vector3 pos, Quaternion rot, TrackDirection direction) : this(angle, slope, torque, length, shape, pos, rot, direction, new List<TrackAttachmentType>()) {
		
	}
	/// <summary>
	/// A null attachments list is accepted and adds nothing to the inherited list.
	/// </summary>
	public TrackElementGeneratedData(float angle, float slope,  float torque, float length,TrackShapeType shape,
									 Vector3 pos, Quaternion rot, TrackDirection direction, List<TrackAttachmentType> attachments) : base(pos, rot) {
		this.angle = angle;
		this.slope 	= slope;
		this.length = length;
		this.torque = torque;
		this.startShape = shape;
		this.endShape = shape;
		this.direction = direction;
		if(attachments != null)
		this.attachments.AddRange(attachments);
	}
	
	public static void SerializeJson_Internal(JsonWriter writer, object o)
	{
		var v = ((TrackElementGeneratedData)o);
		
		
		writer.WritePropertyName("angle");
		writer.WriteNumber(v.angle);
		writer.WritePropertyName("slope");
		writer.WriteNumber(v.slope);
		writer.WritePropertyName("torque");
		writer.WriteNumber(v.torque);
		writer.WritePropertyName("length");
		writer.WriteNumber(v.length);
	}
	
	/// <summary>
	/// Reads by name in the same fixed order that SerializeJson_Internal writes, and fills the
	/// object passed in rather than creating one; each number is cast to float.
	/// </summary>
	public static object DeserializeJson_Internal(JsonReader reader, object o)
	{
		var v = ((TrackElementGeneratedData)o);
		
		reader.ReadPropertyName("angle");
		v.angle = (float)reader.ReadNumber();
		reader.ReadPropertyName("slope");
		v.slope = (float)reader.ReadNumber();
		reader.ReadPropertyName("torque");
		v.torque = (float)reader.ReadNumber();
		reader.ReadPropertyName("length");
		v.length = (float)reader.ReadNumber();
		
		return v;
	}
	
	public static void SerializeBitstream_Internal(BitStream stream, object value, params object[] codecOptions)
	{
		var v = ((TrackElementGeneratedData)value);
		
		stream.WriteSingle(v.angle);
		stream.WriteSingle(v.slope);
		stream.WriteSingle(v.torque);
		stream.WriteSingle(v.length);
	}
	
	/// <summary>
	/// Must read angle, slope, torque and length in exactly this order to match
	/// SerializeBitstream_Internal, because the stream carries no names.
	/// </summary>
	public static void DeserializeBitstream_Internal(BitStream stream, object value, params object[] codecOptions)
	{
		var v = ((TrackElementGeneratedData)value);
		v.angle = stream.ReadSingle();
		v.slope = stream.ReadSingle();
		v.torque = stream.ReadSingle();
		v.length = stream.ReadSingle();		
	}
	
}
