/*
 * Drives the vehicle in road mode. Start takes over the rigidbody and selects gear index 1. Update
 * then sets a constant 30 m/s² pull each frame. The pull bends from straight down toward the
 * track's inverse normal when the car is grounded close to a prefab track element at speed.
 */
using UnityEngine;

public class VehicleStateCar : uLink.MonoBehaviour {
	
	VehiclePhysics physics;
	
	VehicleWheelController wheels;
	
	float normalGravityStartDistance = 7f;
	
	void Start () {
		wheels = GetComponent<VehicleWheelController>();
		physics = GetComponent<VehiclePhysics>();
		
		rigidbody.isKinematic = false;
        
        rigidbody.drag = 0;
        
        rigidbody.angularDrag = 1;
        
        // force use of 2nd gear
		GetComponent<VehicleWheelController>().currentGear = 1;
	}
	
	void OnDestroy () {
	}
	
	// Update is called once per frame
	void Update () {
		
		// do a raycast to check for track, and special case for high G things on spring tracks
		Ray groundCheck = new Ray (transform.position, -transform.up);
		float normalGravityModule = 0;
		RaycastHit groundHit;
		if (Physics.Raycast (groundCheck, out groundHit, 20) 
			&& wheels.currentLevelElement
			&& wheels.currentLevelElement.trackData is TrackElementPrefabData
			&& wheels.grounded)
		{
			if (groundHit.distance < normalGravityStartDistance)
			{
				// Stays 0 unless every condition holds. It ramps from 0 at 7 units to 1 at
				// contact, so 3.5 gives 0.5.
				normalGravityModule = (normalGravityStartDistance - groundHit.distance) / normalGravityStartDistance;
			}
				
			TrackPrefabDefinition prefabDef = Track.definitions.GetPrefab((wheels.currentLevelElement.trackData as TrackElementPrefabData).prefabType);
				
			normalGravityModule *= prefabDef.normalGravity;
			
			// The speed factor is 0 at 20 or less and 1 at 40 or more, so 30 halves the blend.
			normalGravityModule *= Mathf.Clamp((physics.speed-20)/20, 0, 1);
			
		}
		
		GetComponent<ConstantForce>().force = Vector3.Slerp (-Vector3.up, -physics.trackNormal, normalGravityModule) * 30 * rigidbody.mass;
	}
}
