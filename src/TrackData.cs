/*
 * Holds a track's element data, environment object data and medal times, and converts them to and
 * from JSON with Jboy. SerializeJson and DeserializeJson write and read one object whose
 * properties come in a fixed order. The two Set methods refresh the lists from live scene objects
 * before saving.
 */
using Jboy;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Daten einer Strecke, welche extra auf den Server abgelegt und heruntergeladen werden können.
/// </summary>
public class TrackData {

    /// <summary>
    /// Kept when stored JSON has no medalTimes property; read values replace the array entirely, so
    /// its length can differ from three.
    /// </summary>
    public float[] medalTimes = { 18, 15, 12 };
    public List<TrackElementData> trackElementsData = new List<TrackElementData>();
    public List<EnvironmentObjectData> environmentObjectData = new List<EnvironmentObjectData>();

    /// <summary>
    /// Schreibt die Trackdaten in den Writer-String
    /// </summary>
    /// <param name="writer"></param>
    /// <param name="o"></param>
    public static void SerializeJson(JsonWriter writer, object o) {
        TrackData trackData = o as TrackData;
        writer.WriteObjectStart();

        // Property order must match the reads in DeserializeJson: trackElements, then
        // environmentObjects, then medalTimes.
        writer.WritePropertyName("trackElements");
        writer.WriteArrayStart();
        foreach (TrackElementData elementData in trackData.trackElementsData) {
            Json.WriteObject(elementData, writer);
        }
        writer.WriteArrayEnd();

        writer.WritePropertyName("environmentObjects");
        writer.WriteArrayStart();
        foreach (EnvironmentObjectData elementData in trackData.environmentObjectData) {
            Json.WriteObject(elementData, writer);
        }
        writer.WriteArrayEnd();

        writer.WritePropertyName("medalTimes");
        writer.WriteArrayStart();
        foreach (float medalTime in trackData.medalTimes)
        {
            writer.WriteNumber(medalTime);
        }
        writer.WriteArrayEnd();
        
        writer.WriteObjectEnd();
    }

    /// <summary>
    /// Liest die Trackdaten aus dem Reader-String
    /// </summary>
    /// <param name="reader"></param>
    public static object DeserializeJson(JsonReader reader) {

        TrackData trackData = new TrackData();

        reader.ReadObjectStart();

        // Both lists are read in fixed order; TryReadArrayEnd consumes the closing bracket, so an
        // empty array yields an empty list.
        reader.ReadPropertyName("trackElements");
        reader.ReadArrayStart();
        while (!reader.TryReadArrayEnd()) {
            trackData.trackElementsData.Add(Json.ReadObject<TrackElementData>(reader));
        }

        reader.ReadPropertyName("environmentObjects");
        reader.ReadArrayStart();
        while (!reader.TryReadArrayEnd()) {
            trackData.environmentObjectData.Add(Json.ReadObject<EnvironmentObjectData>(reader));
        }

        // medalTimes is optional, so data without it loads with the defaults; after it, the object
        // is expected to end.
        if (reader.TryReadPropertyName("medalTimes"))
        {
            List<float> medals = new List<float>();
            reader.ReadArrayStart();
            while (!reader.TryReadArrayEnd())
            {
                medals.Add((float)reader.ReadNumber());
            }
            trackData.medalTimes = medals.ToArray();
        }
        reader.ReadObjectEnd();
        return trackData;
    }

    /// <summary>
    /// Konvertierung der TrackElemente in TrackElementDaten
    /// </summary>
    /// <param name="trackElements"></param>
    public void SetTrackElementsData(List<TrackElement> trackElements) {
        // Clears first so repeated calls replace the list rather than append to it; each element's
        // own trackData object is added.
        trackElementsData.Clear();
        foreach (TrackElement element in trackElements) {
            trackElementsData.Add(element.trackData);
        }
    }

    /// <summary>
    /// Konvertierung der Umgebungsobjekte in UmgebungsObjektData
    /// </summary>
    /// <param name="environmentObjects"></param>
    public void SetEnviromentData(List<EnvironmentObject> environmentObjects) {

        environmentObjectData.Clear();

        foreach (EnvironmentObject obj in environmentObjects) {
            // Copies each object's current world position and rotation into its data before
            // storing it, so saved data matches where the objects stand now.
            obj.data.position = obj.transform.position;
            obj.data.rotation = obj.transform.rotation;
            environmentObjectData.Add(obj.data);
        }
    }
}
