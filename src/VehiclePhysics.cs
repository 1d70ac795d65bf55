using UnityEngine;

/// <summary>
/// Drives the vehicle from its player's input, pushes it with boost and air drag, switches between
/// driving and flying, and keeps the motion relative to the track for the camera and sound.
/// </summary>
public class VehiclePhysics : uLink.MonoBehaviour {

	public float boostAcceleration = 30;
	// Boost falls by this much a second.
	public float boostDecay = 0.5f;
	public float airDrag = 0.002f;
	public float maxSteerAngle = 30;
	// Slowest speed at which the wings open.
	public float flySpeed = 20;

	public float speed { get; private set; }
	/// <summary>
	/// 0 to 1.
	/// </summary>
	public float boost { get; private set; }
	public Vector3 trackNormal { get; private set; }
	public Vector3 smoothVelocity { get; private set; }
	/// <summary>
	/// The velocity along the track's surface.
	/// </summary>
	public Vector3 trackVelocity { get; private set; }
	public Vector3 smoothTrackVelocity { get; private set; }

	Vehicle vehicle;
	VehicleWheelController wheels;

	void Awake () {
		vehicle = GetComponent<Vehicle>();
		wheels = GetComponent<VehicleWheelController>();
		trackNormal = Vector3.up;
	}

	public void AddBoost (float amount, float max) {
		boost = Mathf.Min(boost + amount, max);
	}

	void FixedUpdate () {
		Rigidbody body = rigidbody;
		VehicleState state = vehicle.currentState;
		speed = body.velocity.magnitude;

		// Remote vehicles and vehicles without controls get no input.
		InputDevice input = vehicle.player && vehicle.controlsEnabled ? vehicle.player.inputDevice : null;
		float throttle = 0;
		float steer = 0;
		bool fly = false;
		if (input && state != VehicleState.Freeze) {
			throttle = (input.GetButton(ButtonType.Accelerate) ? 1 : 0) - (input.GetButton(ButtonType.Brake) ? 1 : 0);
			// Steering narrows as speed grows.
			steer = input.GetAxis(AxisType.Horizontal) * maxSteerAngle / (1 + speed * 0.05f);
			fly = input.GetButton(ButtonType.Fly);
		}
		wheels.Drive(throttle, steer);

		if (state != VehicleState.Freeze)
			body.AddForce(transform.forward * boost * boostAcceleration * body.mass);
		boost = Mathf.Max(0, boost - boostDecay * Time.deltaTime);
		// Flying has its own drag.
		if (state == VehicleState.Car)
			body.AddForce(-body.velocity * speed * airDrag * body.mass);

		if (wheels.grounded) {
			Vector3 normal = Vector3.zero;
			foreach (VehicleWheel wheel in wheels.wheels) {
				if (wheel.grounded)
					normal += wheel.groundHit.normal;
			}
			trackNormal = normal.normalized;
		}
		trackVelocity = body.velocity - trackNormal * Vector3.Dot(body.velocity, trackNormal);
		smoothVelocity = Vector3.Lerp(smoothVelocity, body.velocity, Time.deltaTime * 5);
		smoothTrackVelocity = Vector3.Lerp(smoothTrackVelocity, trackVelocity, Time.deltaTime * 5);

		// Wings open while Fly is held at speed, and fold when the vehicle is back on the ground
		// without them.
		if (state == VehicleState.Car && fly && vehicle.wingsEnabled && speed >= flySpeed)
			vehicle.SetStatus(VehicleState.Bird);
		else if (state == VehicleState.Bird && wheels.grounded && (!fly || speed < flySpeed))
			vehicle.SetStatus(VehicleState.Car);
	}
}
