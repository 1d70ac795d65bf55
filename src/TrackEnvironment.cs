/*
 * Creates, places and removes environment objects, with one prefab per type taken from the
 * definition components found under this object in Awake. Load rebuilds objects from saved data,
 * and SpawnRandomly scatters a definition's count of objects. Both end in CreateObject, which runs
 * only when disconnected or not a client. It instantiates the prefab locally or over the network,
 * then applies type and scale through Init_RPC, either called directly or sent buffered to all
 * peers. The objects list is kept by AddObject and RemoveObject, and ClearObjects destroys what it
 * holds.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(uLink.NetworkView))]
public class TrackEnvironment : uLink.MonoBehaviour
{
	public List<EnvironmentObject> objects = new List<EnvironmentObject>();
	
	/// <summary>
	/// Filled once in Awake, so CreateObject and GetDefinition only see definitions that were
	/// children at that moment.
	/// </summary>
	private EnvironmentObjectDefinition[] definitions;
	
	private void Awake()
	{
		definitions = GetComponentsInChildren<EnvironmentObjectDefinition>();
	}
	
	public void Load(List<EnvironmentObjectData> objectDataList)
	{
		for (int i = 0; i < objectDataList.Count; i++)
		{
			CreateObject(objectDataList[i]);	
		}
	}
	
	public void SpawnRandomly(EnvironmentObjectType type)
	{
		// Throws when no definition has this type, so nothing is spawned.
		EnvironmentObjectDefinition def = GetDefinition(type);
		
		for (int i = 0; i < def.count; i++)
		{
			Vector3 pos = Vector3.zero;
			Vector3 scale = Vector3.one;
			Quaternion rot = Quaternion.identity;
			
			if (def.positionType == EnvironmentPositionType.Random)
			{
				// Tries up to 101 random points for one that overlaps no collider within def.size;
				// if every try overlaps, the last point is used anyway.
				int safe = 0;
				do
				{
					pos = Random.onUnitSphere * Random.Range(def.minSpawnRadius, def.maxSpawnRadius);
					if (Physics.CheckSphere(pos, def.size) == false) break;
				} while (safe++ < 100);
				
				// Each axis gets a spread centred on zero: randomXRotation 90 gives an X angle
				// between -45 and 45 degrees.
				rot = Quaternion.Euler(
					Random.Range(-def.randomXRotation * 0.5f, def.randomXRotation * 0.5f), 
					Random.Range(-def.randomYRotation * 0.5f, def.randomYRotation * 0.5f),
					Random.Range(-def.randomZRotation * 0.5f, def.randomZRotation * 0.5f)
				);
				
				scale = Vector3.one * Random.Range(def.minScale, def.maxScale);
			}
			else if (def.positionType == EnvironmentPositionType.Checkpoint)
			{
				float angle = Random.Range(0, Mathf.PI * 2);
				float minRadius = 500;
				float maxRadius = 1000;
				float radius = Random.Range(minRadius, maxRadius);
				// Every group of five objects moves one band further out: i = 7 gives 7/5 = 1, so
				// the radius lies between 1000 and 1500. Height repeats 0, 100, 200 by i % 3, so i
				// = 7 gets y = 100.
				radius += Mathf.FloorToInt(i / 5) * (maxRadius - minRadius);
				
				pos.x = Mathf.Cos(angle) * radius;
				pos.z = Mathf.Sin(angle) * radius;
				pos.y = i % 3 * 100;
			}
				
			CreateObject(def.type, pos, rot, scale);
		}
	}
	
	public EnvironmentObject CreateObject(EnvironmentObjectData objectData)
	{
		EnvironmentObject obj = CreateObject(objectData.type, objectData.position, objectData.rotation, objectData.scale);
		return obj;
	}
	
	public EnvironmentObject CreateObject(EnvironmentObjectType prefabType, Vector3 pos, Quaternion rot, Vector3 scale)
	{
		// Only the server or an offline game may create objects; a client gets an exception.
		if (uLink.Network.peerType == uLink.NetworkPeerType.Client)
		{
			throw new UnityException("Don't do this on client");
		}
		
		EnvironmentObject obj = null;
		
		foreach (EnvironmentObjectDefinition def in definitions)
		{
			if (def.type == prefabType)
			{
				GameObject gameObj;
				// Offline there is no network view to send through, so the object is created and
				// initialised locally instead.
				if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
					gameObj = Instantiate(def.prefab, pos, rot) as GameObject;
				else
					gameObj = uLink.Network.Instantiate(def.prefab, pos, rot, 0) as GameObject;
				
				obj = gameObj.GetComponent<EnvironmentObject>();
				
				if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
					obj.Init_RPC((int)prefabType, scale);
				else
					obj.GetComponent<uLink.NetworkView>().RPC("Init_RPC", uLink.RPCMode.AllBuffered, (int)prefabType, scale);
			
				break;
			}	
		}
		
		if (!obj) print("FJFJ");
		
		// Null when no definition matches prefabType.
		return obj;
		
	}
	
	public void DestroyObj(EnvironmentObject obj)
	{
		if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
			Destroy(obj.gameObject);
		else
		{
			// For networked objects the buffered instantiation for this view is removed first,
			// then the object is destroyed.
			if (obj.GetComponent<uLink.NetworkView>())
				uLink.Network.RemoveInstantiate(obj.GetComponent<uLink.NetworkView>().viewID);
			uLink.Network.Destroy(obj.gameObject);
		}
	}
	
	public EnvironmentObjectDefinition GetDefinition(EnvironmentObjectType type)
	{
		foreach (EnvironmentObjectDefinition def in definitions)
		{
			if (def.type == type)
				return def;
		}
		
		// Unlike CreateObject, a missing type here is an error rather than a null result.
		throw new UnityException("No definition of Type: " + type + " found");
	}
	
	public void AddObject(EnvironmentObject obj)
	{
		objects.Add(obj);
	}
	
	public void RemoveObject(EnvironmentObject obj)
	{
		objects.Remove(obj);
	}
	
	public void ClearObjects()
	{
		foreach (EnvironmentObject obj in objects)
		{
			DestroyObj(obj);
		}
	}
}
