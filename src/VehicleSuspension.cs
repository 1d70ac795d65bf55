/*
 * Spawns a suspension model on a wheel's connector. Each frame it aims the model at a chassis
 * point and scrubs its "action" animation by the current gap length.
 */
using UnityEngine;

public class VehicleSuspension : uLink.MonoBehaviour {
	
	public VehicleWheel wheel;
	public Transform chassisConnector;
	public GameObject suspensionModelPrefab;

	Transform wheelConnector;
	Animation suspensionAnim;
	GameObject suspension;
	
	float suspensionLengthMin = 0.75f;
	float suspensionLengthMax = 1.75f;
	
	

	void Start () {
		
		wheelConnector = wheel.GetComponentInChildren<VehicleWheelVisuals>().suspensionConnector;
		
		suspension = Instantiate (suspensionModelPrefab, wheelConnector.transform.position, wheelConnector.transform.rotation) as GameObject;
		// Multiplying x scale by the wheel side's integer value mirrors the model for one side.
		suspension.transform.localScale = new Vector3 ((int)wheel.side * suspension.transform.localScale.x, suspension.transform.localScale.y, suspension.transform.localScale.z);
		suspension.transform.parent = wheelConnector;
		suspensionAnim = suspension.GetComponentInChildren<Animation>();
		
		suspensionAnim.Play("action");
	}
	
	void Update () {
		Vector3 currentCompressionVector = chassisConnector.position - wheelConnector.position;
		
		// A gap of 0.75 maps to 1 and 1.75 maps to 0, so 1.25 gives 0.5. Lengths outside that
		// range go past 0..1 unclamped.
		suspensionAnim["action"].normalizedTime = 1 - (currentCompressionVector.magnitude - suspensionLengthMin) / (suspensionLengthMax - suspensionLengthMin);
		
		suspension.transform.rotation = Quaternion.LookRotation(currentCompressionVector, wheelConnector.right) * Quaternion.Euler (0, 0, 90);
	}
}
