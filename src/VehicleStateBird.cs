/*
 * Flies the vehicle in a gliding mode. Start takes over the rigidbody and seeds a one-off boost
 * from the entry speed. Each Update then does four things. It smooths stick input into pitch and
 * roll. It tilts the body toward the horizontal travel direction. It bends velocity for airborne
 * steering. It sets a constant force made of a downward pull, a push perpendicular to velocity and
 * the body's right axis, and a drag term. Rotation, velocity and force are written directly, using
 * Vehicle input, VehiclePhysics boost and the wheel controller's grounded flag.
 */
using UnityEngine;

public class VehicleStateBird : uLink.MonoBehaviour {

    
    float pitch;
    float roll;
	
	float maxPitch = 60f;
	
	float maxRoll = 85f;
	
    float startBoost;
    
    private Quaternion targetRotation;
    
    private Vehicle vehicle;
    
    private VehiclePhysics physics;
    
    private Vector3 smoothFlatVel;
    
    private Vector3 dragMultiplier = Vector3.one;
	
	private float stallMultiplier = 1;

	// Use this for initialization
	void Start () {
		
        vehicle = GetComponent<Vehicle>();
        
        physics = GetComponent<VehiclePhysics>();
        
        targetRotation = transform.rotation;
        
        rigidbody.isKinematic = false;
        
        rigidbody.angularDrag = 1000;
        
        rigidbody.drag = 0;
        
        // InverseLerp gives 0 at 5 m/s or less and 1 at 10 m/s or more, so entering at 7.5 m/s
        // gives 0.5. Update drains it by one per second.
        startBoost = 1f * Mathf.InverseLerp (5f, 10f, rigidbody.velocity.magnitude);
		
		float horizontalDrag = 0.07f;
		float verticalDrag = 0.1f;
		// Per-axis decay rates used as exponential damping at the end of Update; vertical speed
		// damps faster than horizontal.
		dragMultiplier = new Vector3(horizontalDrag, verticalDrag, horizontalDrag);
		
		// force use of 1st gear
		GetComponent<VehicleWheelController>().currentGear = 0;
	}
	
	void Update () {

        if (!vehicle.player.inputDevice || rigidbody.isKinematic) return;
        
		// With this at 0, both Map calls return pitch unchanged, so 0.4 stays 0.4. This reads last
		// frame's pitch, because pitch is only updated after the input read below.
		float minDownPitch = -0f;
		float mappedPitch = 0f;
		
		if (pitch > 0)
		{
			mappedPitch = Map(pitch, 0f, 1f, minDownPitch, 1f);
		}
		else
		{
			mappedPitch = Map(pitch, 0f, -1f, minDownPitch, -1f);
		}

        if (rigidbody.velocity.sqrMagnitude > 1e-3f) {
 
            var flatVel = rigidbody.velocity;
            flatVel.y = 0;           
            smoothFlatVel = Vector3.Lerp(smoothFlatVel, flatVel, Time.deltaTime * 10); 
 
            // Above 3 m/s the heading snaps to horizontal velocity. Between 0.01 and 3 m/s it
            // eases in: at 2 m/s with a 0.02 s frame the factor is 0.5*0.02*50 = 0.5.
            if (flatVel.magnitude > 3) {
                targetRotation = Quaternion.LookRotation(flatVel, Vector3.up);
            } else if (flatVel.magnitude > 0.01f) {
                targetRotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(flatVel, Vector3.up), 
                                                  Mathf.Clamp01(Mathf.InverseLerp (1f, 3f, flatVel.magnitude) * Time.deltaTime * 50f));
            } else {
                targetRotation = transform.rotation;
            }
        } else {
            targetRotation = transform.rotation;
        }

		
		Vector2 inputState = vehicle.player.inputDevice.GetAxis2D (AxisType.Horizontal, AxisType.Vertical);
		// Clamping each axis to ±0.707106 and dividing lets a diagonal stick reach full ±1 on both
		// axes; anything past 0.707 saturates.
		inputState.x = Mathf.Clamp(inputState.x, -0.707106f, 0.707106f);
		inputState.y = Mathf.Clamp(inputState.y, -0.707106f, 0.707106f);
		inputState /= 0.707106f;
        pitch = Mathf.Lerp (pitch, inputState.y, Time.deltaTime * 4);
        roll = Mathf.Lerp (roll, -inputState.x, Time.deltaTime * 2);
        
        float orientationCoefficient;
        
        
        // This is 0 at 5 m/s or less, 0.35 at 15, 0.7 at 25 and 1 at 60 or more. Physics boost is
        // added before clamping.
        if (rigidbody.velocity.magnitude > 25)
        {
			orientationCoefficient = Mathf.Lerp (0.7f, 1f, Mathf.InverseLerp (25f, 60f, rigidbody.velocity.magnitude));
		} 
		else 
		{
			orientationCoefficient = Mathf.Lerp (0f, 0.7f, Mathf.InverseLerp (5f, 25f, rigidbody.velocity.magnitude));
		}
		
		orientationCoefficient = Mathf.Clamp01 (orientationCoefficient + physics.boost);

        targetRotation *= Quaternion.AngleAxis (roll * maxRoll * orientationCoefficient, Vector3.forward);
        targetRotation *= Quaternion.AngleAxis (mappedPitch * maxPitch * orientationCoefficient, Vector3.right);

        // The factor is 5 times deltaTime, so turning speed scales with frame time.
        rigidbody.MoveRotation(Quaternion.Slerp (rigidbody.rotation, targetRotation, 0.05f * Time.deltaTime * 100));
		
		
        // Only in the air: velocity turns about world up by horizontal input times 0.4 degrees per
        // frame. A zero-translation matrix makes MultiplyPoint a pure rotation.
        if (rigidbody.velocity.sqrMagnitude > 1e-2f && !GetComponent<VehicleWheelController>().grounded)
        {
        	float turnAngle = vehicle.player.inputDevice.GetAxis (AxisType.Horizontal) * 0.4f;
	        Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, turnAngle, 0), Vector3.one);
	        rigidbody.velocity = matrix.MultiplyPoint(rigidbody.velocity);
        }
        
        Quaternion targetVel = Quaternion.LookRotation(rigidbody.velocity, transform.up);
 
        Quaternion deltaVel = Quaternion.Inverse(targetVel) * transform.rotation;
        
        // This is the pitch offset between body and velocity in degrees (0–360), converted to
        // radians.
        float dot = deltaVel.eulerAngles.x * Mathf.Deg2Rad;
		
		float clampedDot = -Mathf.Sin(dot);
		float forceControl = clampedDot;
		
		// forceControl is normally -sin of the offset. Beyond 45° it switches to ±cos, so it falls
		// back toward 0 at 90°, and dividing by sin 45° makes it peak at 1. At 330° the value is
		// 0.5/0.707, about 0.71. At 300° it is cos = 0.5, also about 0.71.
		float clampPoint = (float)System.Math.Sin (Mathf.PI / 4);
		
		if (clampedDot > clampPoint)
		{
			forceControl = Mathf.Cos (dot);
		}
		else if (clampedDot < -clampPoint) 
		{
			forceControl = -Mathf.Cos (dot);
		}
		
		forceControl /= clampPoint;
		
		float desiredStallMultiplier = 0f;
		
		if (rigidbody.velocity.magnitude > 20) 
		{
			desiredStallMultiplier = 1f;
		}
		else
		{
			desiredStallMultiplier = 0;
		}
		// Eases toward 1 above 20 m/s and toward 0 below, at a rate of 6 per second, so the force
		// fades in and out instead of switching.
		stallMultiplier = Mathf.Lerp (stallMultiplier, desiredStallMultiplier, Time.deltaTime * 6);
        
        var forceMagnitude = forceControl * rigidbody.velocity.magnitude * stallMultiplier * (1f + startBoost) * 1.2f;
 
        // Drag against velocity grows with speed and with how far the body pitch differs from the
        // travel direction.
        var stabilityFactor = Mathf.Abs(Mathf.Sin(deltaVel.eulerAngles.x * Mathf.Deg2Rad)) * 0.1f * rigidbody.velocity.magnitude;
        
        float groundPressure = 10;

        var sideVector = Vector3.Cross (rigidbody.velocity, transform.right).normalized;
        var dragVector = rigidbody.velocity.normalized;
 	
        // Multiplying by mass makes each term an acceleration: 10 m/s² down, plus the
        // perpendicular push, plus drag.
        GetComponent<ConstantForce>().force = (groundPressure * -Vector3.up + forceMagnitude * sideVector + stabilityFactor * -dragVector) * rigidbody.mass;
 
        startBoost -= Time.deltaTime;
        startBoost = Mathf.Max (startBoost, 0f);
        
        Vector3 velocity = rigidbody.velocity;
        // Multiplying by exp(-k·dt) each frame keeps the damping rate independent of frame rate.
        velocity.x *= Mathf.Exp (-dragMultiplier.x * Time.deltaTime);
        velocity.y *= Mathf.Exp (-dragMultiplier.y * Time.deltaTime);
        velocity.z *= Mathf.Exp (-dragMultiplier.z * Time.deltaTime);
        rigidbody.velocity = velocity;
	}
	
	float Map(float valueInRange, float fromStart, float fromEnd, float toStart, float toEnd)
    {
        // Linear remap; fromEnd - fromStart is nonzero in both calls.
        return toStart + (toEnd - toStart) / (fromEnd - fromStart) * (valueInRange - fromStart);
    }
}
