/*
 * Converts track element records to and from a compact uLink bit stream and a Jboy JSON object,
 * and creates the right subclass when reading. The static list of registered subclasses serves
 * both formats: its position index is the type tag in the bit stream, and JSON class names are
 * checked against it. Each format writes the shared fields first and then hands the same stream or
 * writer to the subclass's internal routine for its own fields. Each reader must consume fields in
 * exactly the order its writer emitted them.
 */
using Jboy;
using System;
using System.Collections.Generic;
using UnityEngine;
using uLink;

[Serializable]
public class TrackElementData
{
    /// <summary>
    /// The order of this list defines the integer tags on the wire, so reordering or inserting
    /// entries changes how existing bit streams decode.
    /// </summary>
    static TrackElementData()
    {
        List<Type> types = new List<Type>();
        types.Add(typeof(TrackElementGeneratedData));
        types.Add(typeof(TrackElementPrefabData));
        serializeTypeHelper = types;
    }

    public TrackElementData()
    {
    }

    public TrackElementData(Transform tf) : this(tf.position, tf.rotation)
    {
    }

    public TrackElementData(Vector3 pos, Quaternion rot)
    {
        this.position = pos;
        this.rotation = rot;
    }

    public override string ToString()
    {
        return string.Format("{0}", base.GetType());
    }

    /// <summary>
    /// The layout is the type tag, position, rotation, the three enums as Int32, the pillar flag,
    /// the attachment count, then one Int32 per attachment, followed by any subclass fields.
    /// </summary>
    public static void SerializeBitstream(BitStream stream, object value, params object[] codecOptions)
    {
        TrackElementData trackElementData = (TrackElementData) value;
        stream.WriteInt32(serializeTypeHelper.IndexOf(trackElementData.GetType()));
        stream.WriteVector3(trackElementData.position);
        stream.WriteQuaternion(trackElementData.rotation);
        stream.WriteInt32((int) trackElementData.startShape);
        stream.WriteInt32((int) trackElementData.endShape);
        stream.WriteInt32((int) trackElementData.direction);
        stream.WriteBoolean(trackElementData.hasPillar);
        // A null attachment list is written as a count of zero, so it comes back as an empty list
        // rather than null.
        int attachmentCount = 0;
        if (trackElementData.attachments != null)
        {
            attachmentCount = trackElementData.attachments.Count;
        }
        stream.WriteInt32(attachmentCount);
        for (int i = 0; i < attachmentCount; i++)
        {
            stream.WriteInt32((int) trackElementData.attachments[i]);
        }
        // The `is` checks here match subclasses as well as exact types; the subclass fields are
        // appended after the shared block.
        if (value is TrackElementGeneratedData)
        {
            TrackElementGeneratedData.SerializeBitstream_Internal(stream, value, codecOptions);
        }
        if (value is TrackElementPrefabData)
        {
            TrackElementPrefabData.SerializeBitstream_Internal(stream, value, codecOptions);
        }
    }

    public static object DeserializeBitstream(BitStream stream, params object[] codecOptions)
    {
        // The tag read here is the index written by SerializeBitstream, so tag 1 selects
        // TrackElementPrefabData given the list order above.
        int typeIndex = stream.ReadInt32();
        TrackElementData trackElementData = null;
        if (serializeTypeHelper[typeIndex] == typeof(TrackElementGeneratedData))
        {
            trackElementData = new TrackElementGeneratedData();
        }
        if (serializeTypeHelper[typeIndex] == typeof(TrackElementPrefabData))
        {
            trackElementData = new TrackElementPrefabData();
        }
        trackElementData.position = stream.ReadVector3();
        trackElementData.rotation = stream.ReadQuaternion();
        trackElementData.startShape = (TrackShapeType) stream.ReadInt32();
        trackElementData.endShape = (TrackShapeType) stream.ReadInt32();
        trackElementData.direction = (TrackDirection) stream.ReadInt32();
        trackElementData.hasPillar = stream.ReadBoolean();
        int attachmentCount = stream.ReadInt32();
        // A fresh list always replaces the default, so the result never shares a list with another
        // instance.
        trackElementData.attachments = new List<TrackAttachmentType>();
        for (int i = 0; i < attachmentCount; i++)
        {
            trackElementData.attachments.Add((TrackAttachmentType) stream.ReadInt32());
        }
        if (trackElementData is TrackElementGeneratedData)
        {
            TrackElementGeneratedData.DeserializeBitstream_Internal(stream, trackElementData, codecOptions);
        }
        if (trackElementData is TrackElementPrefabData)
        {
            TrackElementPrefabData.DeserializeBitstream_Internal(stream, trackElementData, codecOptions);
        }
        return trackElementData;
    }

    /// <summary>
    /// The output has the shape {"class": type name, "data": {shared fields, then subclass
    /// fields}}, and the enums are written as plain numbers.
    /// </summary>
    public static void SerializeJson(JsonWriter writer, object o)
    {
        TrackElementData ted = (TrackElementData) o;
        writer.WriteObjectStart();
        writer.WritePropertyName("class");
        writer.WriteString(ted.GetType().ToString());
        writer.WritePropertyName("data");
        writer.WriteObjectStart();
        writer.WritePropertyName("position");
        Jboy.Json.WriteObject(ted.position, writer);
        writer.WritePropertyName("rotation");
        Jboy.Json.WriteObject(ted.rotation, writer);
        writer.WritePropertyName("startShape");
        writer.WriteNumber((double) ted.startShape);
        writer.WritePropertyName("endShape");
        writer.WriteNumber((double) ted.endShape);
        writer.WritePropertyName("direction");
        writer.WriteNumber((double) ted.direction);
        writer.WritePropertyName("hasPillar");
        writer.WriteBoolean(ted.hasPillar);
        writer.WritePropertyName("attachments");
        writer.WriteArrayStart();
        for (int i = 0; i < ted.attachments.Count; i++)
        {
            writer.WriteNumber((double) ted.attachments[i]);
        }
        writer.WriteArrayEnd();
        // Exact type equality is used here, so subclass properties are written only for the two
        // registered types themselves, still inside the "data" object.
        if (ted.GetType() == typeof(TrackElementGeneratedData))
        {
            TrackElementGeneratedData.SerializeJson_Internal(writer, ted);
        }
        if (ted.GetType() == typeof(TrackElementPrefabData))
        {
            TrackElementPrefabData.SerializeJson_Internal(writer, ted);
        }
        // The two object ends close "data" and then the outer object, matching the two starts
        // above.
        writer.WriteObjectEnd();
        writer.WriteObjectEnd();
    }

    /// <summary>
    /// Properties are read by fixed name in a fixed sequence, so JSON written with a different
    /// property order will not parse here.
    /// </summary>
    public static object DerializeJson(JsonReader reader)
    {
        reader.ReadObjectStart();
        reader.ReadPropertyName("class");

        // Get the type and create an instance

        string className     = reader.ReadString();
        // The class name is resolved and checked against the registered list before any instance
        // is created, so only those subclasses can be constructed from JSON input.
        Type elementType     = Type.GetType(className);
        if (elementType == null || !serializeTypeHelper.Contains(elementType))
        {
            throw new ArgumentException("Unknown track element class: " + className);
        }
        TrackElementData ted = Activator.CreateInstance(elementType) as TrackElementData;

        reader.ReadPropertyName("data");
        reader.ReadObjectStart();

        // Deserialize common properties
        reader.ReadPropertyName("position");
        ted.position = Jboy.Json.ReadObject<Vector3>(reader);

        reader.ReadPropertyName("rotation");
        ted.rotation = Jboy.Json.ReadObject<Quaternion>(reader);

        reader.ReadPropertyName("startShape");
        ted.startShape = (TrackShapeType) reader.ReadNumber();

        reader.ReadPropertyName("endShape");
        ted.endShape = (TrackShapeType) reader.ReadNumber();

        reader.ReadPropertyName("direction");
        ted.direction = (TrackDirection) reader.ReadNumber();

        reader.ReadPropertyName("hasPillar");
        ted.hasPillar = reader.ReadBoolean();

        reader.ReadPropertyName("attachments");
        reader.ReadArrayStart();
        ted.attachments = new List<TrackAttachmentType>();

        // TryReadArrayEnd consumes the closing bracket when it is present; otherwise each element
        // is read as a number and cast to the enum.
        while (!reader.TryReadArrayEnd())
        {
            ted.attachments.Add((TrackAttachmentType) reader.ReadNumber());
        }

        // Subclass properties are read from the same "data" object before both object ends are
        // consumed.
        if (ted.GetType() == typeof(TrackElementGeneratedData))
        {
            TrackElementGeneratedData.DeserializeJson_Internal(reader, ted);
        }
        if (ted.GetType() == typeof(TrackElementPrefabData))
        {
            TrackElementPrefabData.DeserializeJson_Internal(reader, ted);
        }

        reader.ReadObjectEnd();
        reader.ReadObjectEnd();
        return ted;
    }

    /// <summary>
    /// This lets callers write `if (element)` as a null test.
    /// </summary>
    public static implicit operator bool(TrackElementData obj)
    {
        return (obj != null);
    }

    // Fields

    public TrackShapeType startShape;

    public TrackShapeType endShape;

    public TrackDirection direction;

    public bool hasPillar;

    /// <summary>
    /// Position defaults to the origin and rotation to identity for instances built with the
    /// parameterless constructor, which the deserializers then overwrite.
    /// </summary>
    public Vector3 position = Vector3.zero;

    public Quaternion rotation = Quaternion.identity;

    public List<TrackAttachmentType> attachments = new List<TrackAttachmentType>();

    /// <summary>
    /// The static constructor fills this list; both bit stream methods use its indices as type
    /// tags, and JSON reading uses it to accept only known types.
    /// </summary>
    private static List<Type> serializeTypeHelper;
}
