/*
 * Defines a networked environment object and the plain data record describing it. Init_RPC builds
 * the record from the object's current transform plus the given type and scale, applies the scale
 * and registers the object with the track environment; OnDestroy unregisters it if the environment
 * still exists. EnvironmentObjectData writes JSON in the fixed order type, position, rotation,
 * scale, and the reader expects exactly that order.
 */
using UnityEngine;
using System;

public class EnvironmentObject : uLink.MonoBehaviour {

	public EnvironmentObjectData data { get; private set; }

	[RPC]
	public void Init_RPC(int type, Vector3 scale) {
		data = new EnvironmentObjectData();
		data.type = (EnvironmentObjectType)type;
		// Position and rotation come from the transform at RPC time, so the transform must already
		// be placed when this runs.
		data.position = transform.position;
		data.rotation = transform.rotation;
		data.scale = scale;
		transform.localScale = scale;

		Track.environment.AddObject(this);
	}

	void OnDestroy() {
		if(Track.environment) {
			Track.environment.RemoveObject(this);
		}
	}
}

public class EnvironmentObjectData {
	
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 scale;
	public EnvironmentObjectType type;
	
	public static void SerializeJson(Jboy.JsonWriter writer, object o) {
		EnvironmentObjectData data = (EnvironmentObjectData)o;
		
		writer.WriteObjectStart();
		writer.WritePropertyName("type");
		writer.WriteNumber((int)data.type);
		
		writer.WritePropertyName("position");
		Jboy.Json.WriteObject(data.position, writer);
		
		writer.WritePropertyName("rotation");
		Jboy.Json.WriteObject(data.rotation, writer);
		
		writer.WritePropertyName("scale");
		Jboy.Json.WriteObject(data.scale, writer);
		
		writer.WriteObjectEnd();
	}
	
	public static object DeserializeJson(Jboy.JsonReader reader) {
		
		EnvironmentObjectData data = new EnvironmentObjectData();
		
		reader.ReadObjectStart();
		
		reader.ReadPropertyName("type");
		data.type = (EnvironmentObjectType)(int)reader.ReadNumber();
		
		reader.ReadPropertyName("position");
		data.position = Jboy.Json.ReadObject<Vector3>(reader);
		
		reader.ReadPropertyName("rotation");
		data.rotation = Jboy.Json.ReadObject<Quaternion>(reader);

		reader.ReadPropertyName("scale");
		data.scale = Jboy.Json.ReadObject<Vector3>(reader);

		reader.ReadObjectEnd();
		
		return data;
	}	
}
