/*
 * Holds inspector settings for one kind of environment object: prefab, random rotation ranges,
 * spawn radius band, count, size and scale range.
 */
using UnityEngine;

public class EnvironmentObjectDefinition : uLink.MonoBehaviour {

	public EnvironmentObjectType type;
	public GameObject prefab;
	public float randomXRotation;
	public float randomYRotation;
	public float randomZRotation;
	public EnvironmentPositionType positionType;
	public float minSpawnRadius = 400;
	public float maxSpawnRadius = 2000;
	public float size = 100;
	public int count = 10;
	public float minScale = 1;
	public float maxScale = 1;
}
