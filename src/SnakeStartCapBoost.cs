/*
 * A trigger that boosts any vehicle whose chassis enters it. After Init, it stays at zero scale
 * for a delay and then grows toward its target width.
 */
using UnityEngine;
using System.Collections;

public class SnakeStartCapBoost : MonoBehaviour {
	
	Vector3		startScale;
	bool		init;
	
	void Start () {
	}
	void Update () {
		if (init) {
			// Each frame moves a tenth of a second's worth toward the target scale, 10 ×
			// deltaTime; at 60 fps that is about 17% of the remaining gap.
			transform.localScale = Vector3.Lerp(transform.localScale, startScale, 10f * Time.deltaTime);
		}
	}
	
	void OnTriggerEnter (Collider collider) {
		if (!collider.transform.parent || !collider.CompareTag("VehicleChassis"))
			return;
		
		Vehicle vehicle = collider.PhysicsRoot().GetComponent<Vehicle>();
		// Finds the Vehicle at the physics root of the collider and applies a boost of 1, 1.
		vehicle.GetComponent<VehiclePhysics>().AddBoost(1f, 1f);
	}
	
	public void Init (float i, float width) {
		StartCoroutine(LateInit(i, width));
	}
	
	IEnumerator LateInit (float i, float width) {
		// The target keeps the current y and z scale but uses the given width for x. The object
		// then collapses to zero and waits i seconds before Update starts growing it.
		startScale  = new Vector3(width, transform.localScale.y, transform.localScale.z);
		transform.localScale = Vector3.zero;
		yield return new WaitForSeconds(i);
		
		init = true;
	}
}
