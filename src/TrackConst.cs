/*
 * Holds the fixed lengths and the curve, slope and torque magnitudes for track pieces, and maps
 * small integer selectors onto them.
 */
using UnityEngine;

public class TrackConst : MonoBehaviour 
{
    public const float TORQUE_NONE = 0.0f;
    public const float TORQUE_NORMAL = 0.2f;

    public const float SLOPE_NORMAL = 0.2f;
    public const float SLOPE_NONE = 0.0f;

    public const float LENGTH_MEDIUM = 100.0f;
    public const float LENGTH_SHORT = 50.0f;
    public const float LENGTH_LONG = 150.0f;

	
	public const float CURVE_NORMAL = 0.4f;
	public const float CURVE_SHARP = 0.8f;
    public const float CURVE_STRAIGHT = 0.0f;
    
	
    /// <summary>
    /// Accepts only 1, 2 and 3, which give 50, 100 and 150; any other value throws.
    /// </summary>
    public static float GetLength(int lengthEnum) {
        if (lengthEnum == 1) {
            return LENGTH_SHORT;
        } else if (lengthEnum == 2) {
            return LENGTH_MEDIUM;
        } else if (lengthEnum == 3) {
            return LENGTH_LONG;
        } else {
            throw new UnityException("use 1, 2, 3...");
        }
    }

    /// <summary>
    /// Zero is handled first because Mathf.Sign returns 1 for zero. Otherwise the sign is kept, and
    /// a magnitude of 2 gives 0.8 while any other gives 0.4, so -2 becomes -0.8 and 3 becomes 0.4.
    /// </summary>
    public static float GetCurve(int curveEnum) {
        if (curveEnum == 0)
        {
            return CURVE_STRAIGHT;
        }
        return Mathf.Sign(curveEnum) * (Mathf.Abs(curveEnum) == 2 ? TrackConst.CURVE_SHARP : TrackConst.CURVE_NORMAL);
    }

    /// <summary>
    /// Same sign rule as GetCurve: any positive value gives 0.2 and any negative value gives -0.2.
    /// </summary>
    public static float GetTorque(int torqueEnum) {
        if (torqueEnum == 0) {
            return TrackConst.TORQUE_NONE;
        }
        return Mathf.Sign(torqueEnum) * TrackConst.TORQUE_NORMAL;
    }

    public static float GetSlope(int slopeEnum) {
        if (slopeEnum == 0) {
            return TrackConst.SLOPE_NONE;
        }
        return Mathf.Sign(slopeEnum) * TrackConst.SLOPE_NORMAL;
    }
}
