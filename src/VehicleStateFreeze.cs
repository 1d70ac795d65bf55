/*
 * Pins the vehicle while this component exists. Start clears any network interpolation buffer,
 * freezes position and rotation, and picks gear 0. OnDestroy releases all constraints.
 */
using UnityEngine;

public class VehicleStateFreeze : uLink.MonoBehaviour {
	

	void Start () {
		NetworkRigidbodyInterpolation interpolation = GetComponent<NetworkRigidbodyInterpolation>();
		if (interpolation)
		{
			interpolation.ClearBuffer();
		}
		
		rigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
        
		GetComponent<VehicleWheelController>().currentGear = 0;
	}
	
	void OnDestroy () {
		rigidbody.constraints = RigidbodyConstraints.None;
	}
}
