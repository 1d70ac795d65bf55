/*
 * Applies an anti-roll force to a left and right wheel pair on each physics step, working against
 * the difference in their suspension extension. FixedUpdate picks a speed-dependent level and
 * measures each wheel's normalized extension. It turns their difference into a travel value,
 * shapes that value with a bias curve, and then pushes the two wheels in opposite directions
 * through the rigidbody of the left wheel's collider. The mode decides where force goes for a
 * wheel that is off the ground.
 */
using UnityEngine;

public class VehicleStabilizerBar : uLink.MonoBehaviour
{
    public VehicleWheel leftWheel;
    public VehicleWheel rightWheel;
    public VehicleStabilizerBar.StabilizerForceMode mode;
    /// <summary>
    /// Exponent cached for lastBias so LnBias does not recompute the logarithm on every step.
    /// </summary>
    private float lastExponent;

    [SerializeField]
    public float antiRoll = 5000f;
    [SerializeField]
    public float antiRollBias = 0.5f;
    public float antiRollRatio { get; set; }

    /// <summary>
    /// From -1 (left) to 1 (right)
    /// </summary>
    public float travel { get; set; }

    public float extensionL { get; set; }

    public float extensionR { get; set; }

    public float antiRollLevel = 1;

    private void Awake()
    {
    }

    private void FixedUpdate()
    {
        // Determine the anti roll level based on speed.
        float speed = this.rigidbody.velocity.magnitude;
        if (speed < 9.75f) // < 35 or so
        {
            this.antiRollLevel = 0.25f;
        }
        else if (speed < 58.5f) // < 210 or so
        {
            this.antiRollLevel = 0.8f;

        }
        else
        {
            this.antiRollLevel = 1;
        }

        // Find the wheel extessions.
        bool leftGrounded = this.leftWheel.grounded;
        if (leftGrounded)
        {
            // The distance from the wheel down to the ground hit, minus the radius, divided by the
            // suspension distance gives the extension as a fraction of travel.
            this.extensionL = (-leftWheel.transform.InverseTransformPoint(leftWheel.groundHit.point).y - leftWheel.wheelCollider.radius)/leftWheel.wheelCollider.suspensionDistance;
        }
        else
        {
            // An airborne wheel counts as fully extended.
            this.extensionL = 1;
        }
        bool rightGrounded = this.rightWheel.grounded;
        if (rightGrounded)
        {
            this.extensionR = (-rightWheel.transform.InverseTransformPoint(rightWheel.groundHit.point).y - rightWheel.wheelCollider.radius)/rightWheel.wheelCollider.suspensionDistance;
        }
        else
        {
            this.extensionR = 1;
        }
        // Factor the two together for the travel amount.  Clamp it all to [-1,1]
        travel = (extensionL - extensionR); // +travel leans right.
        travel = Mathf.Clamp(travel, -1, 1);

        // Apply the "Bias" curve to get the ratio.  Use the absolute value of travel.
        antiRollRatio = Bias(travel, antiRollBias);

        // Determine the force amounts.
        float forceAmount = antiRollRatio * antiRoll * antiRollLevel;

        // Apply the forces.
        Rigidbody rigidBody = this.leftWheel.wheelCollider.attachedRigidbody;
        // With positive travel the left wheel is pushed down along its up axis and the right wheel
        // pushed up, and with negative travel the reverse.
        if (leftGrounded || mode == StabilizerForceMode.AlwaysAtWheels)
        {
            rigidBody.AddForceAtPosition(this.leftWheel.transform.up * -forceAmount, this.leftWheel.transform.position);
        }
        else if (mode == StabilizerForceMode.GroundedAtWheelsNonGroundedAtCenterOfMass)
        {
            // AddForce acts at the centre of mass, so an airborne wheel's share moves the body
            // without adding roll torque.
            rigidBody.AddForce(this.leftWheel.transform.up * -forceAmount);
        }

        if (rightGrounded || mode == StabilizerForceMode.AlwaysAtWheels)
        {
            rigidBody.AddForceAtPosition(this.rightWheel.transform.up * forceAmount, this.rightWheel.transform.position);
        }
        else if (mode == StabilizerForceMode.GroundedAtWheelsNonGroundedAtCenterOfMass)
        {
            rigidBody.AddForce(this.rightWheel.transform.up * forceAmount);
        }
    }

    private float Bias(float x, float bias)
    {
        // For bias above 0.5 the curve is mirrored through LnBias with 1 - bias, and the sign of x
        // is reapplied afterwards.
        float output = bias <= 0.5f ? LnBias(Mathf.Abs(x), bias) : 1 - LnBias(1 - Mathf.Abs(x), 1 - bias);
        return x < 0 ? -output : output; // Correct sign.
    }

    private float lastBias = -1;
    private float LnBias(float x, float bias)
    {
        // Inputs at or beyond the ends map straight to 0 or 1.
        if (x <= 0) return 0;
        if (x >= 1) return 1;

        // The exponent is only recomputed when the bias changes, and the degenerate biases 0, 1
        // and 0.5 return before touching the cache.
        if (bias != this.lastBias)
        {
            if (bias <= 0) return x >= 1 ? 1 : 0;
            if (bias >= 1) return x > 0 ? 1 : 0;
            if (bias == 0.5f) return x;

            // Multiplying ln(bias) by about -1/ln 2 gives -log2(bias), so an input of 0.5 maps to
            // the bias itself; e.g. bias 0.25 gives exponent 2 and maps 0.4 to 0.16.
            this.lastExponent = Mathf.Log(bias) * (-1.4427f);
            this.lastBias = bias;
        }

        return Mathf.Pow(x, this.lastExponent);
    }

    /// <summary>
    /// Selects how force is applied to a wheel that is not grounded: it is dropped, it is moved to
    /// the centre of mass, or it is still applied at the wheel.
    /// </summary>
    public enum StabilizerForceMode
    {
        OnlyGroundedAtWheels,
        GroundedAtWheelsNonGroundedAtCenterOfMass,
        AlwaysAtWheels
    }
}
