using UnityEngine;

/// <summary>
/// The wheel's model, a child of its VehicleWheel: sits where the suspension holds the wheel,
/// steers and spins with it, and smokes as the tyre slides sideways.
/// </summary>
public class VehicleWheelVisuals : MonoBehaviour {

	public Transform suspensionConnector;

	/// <summary>
	/// 0 to 1.
	/// </summary>
	public float smokeValue { get; private set; }

	VehicleWheel wheel;
	float spin;

	void Start () {
		wheel = transform.parent.GetComponent<VehicleWheel>();
	}

	void LateUpdate () {
		WheelCollider wheelCollider = wheel.wheelCollider;
		Transform top = wheel.transform;
		float travel = wheel.grounded ? -top.InverseTransformPoint(wheel.groundHit.point).y - wheelCollider.radius : wheelCollider.suspensionDistance;
		transform.position = top.position - top.up * Mathf.Clamp(travel, 0, wheelCollider.suspensionDistance);

		float rollSpeed = Vector3.Dot(wheelCollider.attachedRigidbody.GetPointVelocity(transform.position), top.forward);
		spin = (spin + rollSpeed / wheelCollider.radius * Mathf.Rad2Deg * Time.deltaTime) % 360;
		transform.localRotation = Quaternion.Euler(spin, wheel.steerAngle, 0);

		// Smoke starts at 2 units of side speed and is full at 10.
		smokeValue = wheel.grounded ? Mathf.InverseLerp(2, 10, Mathf.Abs(wheel.groundHit.sidewaysSlip)) : 0;
	}
}
