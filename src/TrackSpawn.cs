using UnityEngine;

/// <summary>
/// Spawn points of a track element, one per player; children, so they turn with the element's
/// driving direction.
/// </summary>
public class TrackSpawn : MonoBehaviour
{
	public Transform[] spawnPoints;
}
