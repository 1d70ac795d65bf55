using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On a trigger collider (the gate's planes, a checkpoint): tells its listeners of every collider
/// that enters and keeps those inside. Unlike TriggerRedirect it serves several listeners by event
/// and can be asked who is inside.
/// </summary>
public class VehicleTrigger : MonoBehaviour {

	public event System.Action<Collider> TriggerEnter;

	public List<Collider> colliders = new List<Collider>();

	void OnTriggerEnter (Collider other) {
		if (!colliders.Contains(other))
			colliders.Add(other);
		if (TriggerEnter != null)
			TriggerEnter(other);
	}

	void OnTriggerExit (Collider other) {
		colliders.Remove(other);
	}

	void FixedUpdate () {
		// No exit comes for a collider disabled or destroyed inside, nor while this one is off.
		colliders.RemoveAll(c => !c || !c.enabled || !c.gameObject.activeInHierarchy || !collider.enabled);
	}
}
