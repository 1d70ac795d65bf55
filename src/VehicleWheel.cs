using UnityEngine;

/// <summary>
/// One wheel, on the object of its WheelCollider, whose transform is the top of the suspension:
/// finds the ground with a ray down the suspension and pushes the vehicle's rigidbody through the
/// contact (spring, damper, grip, drive).
/// </summary>
public class VehicleWheel : MonoBehaviour {

	public WheelPosition side = WheelPosition.Normal;
	
	// Per wheel, as accelerations of the whole vehicle: spring at full compression, damper per
	// unit of compression speed, the most side grip and the grip per unit of side speed.
	public float spring = 15;
	public float damper = 5;
	public float maxGrip = 10;
	public float grip = 5;

	public WheelCollider wheelCollider { get; private set; }
	public bool grounded { get; private set; }
	public WheelHit groundHit { get; private set; }

	internal float steerAngle;

	float compression;

	void Awake () {
		wheelCollider = GetComponent<WheelCollider>();
	}
	
	void OnCollisionEnter (Collision collision) {
		wheelCollider.attachedRigidbody.GetComponent<VehicleWheelController>().WheelCollisionEnter(this, collision);
	}
	
	/// <summary>
	/// The ray starts above the suspension's top by a radius and the fall of one step, so a wheel
	/// pressed into the ground still finds it; triggers and the vehicle's own colliders are passed
	/// through.
	/// </summary>
	internal void UpdateContact () {
		Rigidbody body = wheelCollider.attachedRigidbody;
		float margin = wheelCollider.radius + Mathf.Max(0, -Vector3.Dot(body.velocity, transform.up)) * Time.fixedDeltaTime;
		float length = margin + wheelCollider.radius + wheelCollider.suspensionDistance;
		Vector3 down = -transform.up;
		Vector3 origin = transform.position - down * margin;
		float travelled = 0;
		RaycastHit hit;
		grounded = false;
		while (Physics.Raycast(origin + down * travelled, down, out hit, length - travelled)) {
			travelled += hit.distance;
			if (!hit.collider.isTrigger && hit.collider.attachedRigidbody != body) {
				grounded = true;
				// 0 with the wheel hanging fully out, 1 with the suspension fully in.
				compression = 1 - (travelled - margin - wheelCollider.radius) / wheelCollider.suspensionDistance;
				groundHit = new WheelHit { point = hit.point, normal = hit.normal, collider = hit.collider };
				return;
			}
			travelled += 0.01f;
		}
	}
	
	/// <summary>
	/// The drive force is the engine's or the brakes' push along the rolling direction.
	/// </summary>
	internal void ApplyForces (float driveForce) {
		if (!grounded)
			return;
		Rigidbody body = wheelCollider.attachedRigidbody;
		Vector3 up = transform.up;
		Vector3 point = groundHit.point;
		Vector3 normal = groundHit.normal;
		Vector3 velocity = body.GetPointVelocity(point);
		
		float push = Mathf.Max(0, spring * compression - damper * Vector3.Dot(velocity, up));
		// Bottomed out: the ground stops the fall, as a collision would.
		if (compression > 1 && Vector3.Dot(body.velocity, normal) < 0)
			body.velocity -= normal * Vector3.Dot(body.velocity, normal);
		
		Vector3 forward = Quaternion.AngleAxis(steerAngle, up) * transform.forward;
		forward = (forward - normal * Vector3.Dot(forward, normal)).normalized;
		Vector3 sideways = Vector3.Cross(normal, forward);
		float sideSpeed = Vector3.Dot(velocity, sideways);
		float sideGrip = Mathf.Clamp(-sideSpeed * grip, -maxGrip, maxGrip);
		
		WheelHit slipHit = groundHit;
		slipHit.sidewaysSlip = sideSpeed;
		groundHit = slipHit;
		
		body.AddForceAtPosition((up * push + sideways * sideGrip) * body.mass + forward * driveForce, point);
	}
}
