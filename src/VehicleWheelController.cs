using UnityEngine;

/// <summary>
/// The engine and the wheels: turns throttle and steering into each wheel's drive, and tells
/// whether the vehicle touches the ground and which track element it is on.
/// </summary>
public class VehicleWheelController : uLink.MonoBehaviour {

	public delegate void WheelCollisionEvent(VehicleWheel wheel, Collision collision);
	public event WheelCollisionEvent OnWheelCollisionEnter;

	public int currentGear;
	// Each gear's engine gives no more push at its top speed.
	public float[] gearTopSpeeds = { 30, 90 };
	// Per wheel, in newton metres.
	public float motorTorque = 1500;
	public float brakeTorque = 2000;
	public float idleRPM = 800;
	public float maxRPM = 6000;

	public VehicleWheel[] wheels { get; private set; }
	public float engineRPM { get; private set; }
	public float engineLoad { get; private set; }
	public bool grounded { get; private set; }
	public TrackElement currentLevelElement { get; private set; }

	Vehicle vehicle;

	void Awake () {
		vehicle = GetComponent<Vehicle>();
		wheels = GetComponentsInChildren<VehicleWheel>();
	}

	/// <summary>
	/// Throttle from -1 to 1: against the rolling direction it brakes, else the engine drives that
	/// way. Called each fixed step by VehiclePhysics.
	/// </summary>
	internal void Drive (float throttle, float steerAngle) {
		float forwardSpeed = Vector3.Dot(rigidbody.velocity, transform.forward);
		float topSpeed = gearTopSpeeds[currentGear];
		bool braking = throttle * forwardSpeed < 0;
		engineLoad = braking ? throttle * brakeTorque : throttle * motorTorque * Mathf.Clamp01(1 - Mathf.Abs(forwardSpeed) / topSpeed);
		engineRPM = Mathf.Sign(forwardSpeed) * Mathf.Lerp(idleRPM, maxRPM, Mathf.Abs(forwardSpeed) / topSpeed);

		grounded = false;
		TrackElement element = null;
		foreach (VehicleWheel wheel in wheels) {
			wheel.UpdateContact();
			if (wheel.grounded && !grounded) {
				grounded = true;
				element = wheel.groundHit.collider.transform.root.GetComponent<TrackElement>();
			}
		}
		foreach (VehicleWheel wheel in wheels) {
			// Wheels ahead of the centre steer.
			wheel.steerAngle = transform.InverseTransformPoint(wheel.transform.position).z > 0 ? steerAngle : 0;
			wheel.ApplyForces(engineLoad / wheel.wheelCollider.radius);
		}

		if (element && element != currentLevelElement) {
			currentLevelElement = element;
			Track.manager.EnterNewLevelElement(vehicle, element);
		}
	}

	internal void WheelCollisionEnter (VehicleWheel wheel, Collision collision) {
		if (OnWheelCollisionEnter != null)
			OnWheelCollisionEnter(wheel, collision);
	}
}
