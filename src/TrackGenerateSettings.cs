/*
 * Holds the tuning values for one kind of generated track; Validate clamps the editable values
 * into the static limits.
 */
using UnityEngine;

public class TrackGenerateSettings : MonoBehaviour 
{
	// editable values
	public float defaultCurve;
	public float curveRandomness = 0.15f;
	
	public float defaultSlope;	
	public float slopeRandomness = 0.03f;
	
	public float torqueRandomness;
	public float defaultTorque;
	
	public int elementCount = 3;
	
	public float obstacleProbability = 0.05f;
	public float upDownProbability = 0.2f;
	
	public int minShapeElementCount = 10;
	public int maxShapeElementCount = 30;
	
	public TrackPrefabType[] randomPrefabs;
	public TrackAttachmentType[] randomAttachments;	
	public TrackShapeType[] randomShapes;
	
	// fixed value
	public static float maxCurve = 0.8f;
	public static float maxSlope = 0.4f;
	public static float maxTorque = 0.05f;
	public static float maxObstacleProbability = 0.3f;
	public static int maxElementCount = 3;
	
	public void Validate()
	{
		defaultCurve = Mathf.Clamp(defaultCurve, -maxCurve, maxCurve);
		curveRandomness = Mathf.Clamp(curveRandomness, -maxCurve, maxCurve);
		
		// The default slope is held to 30% of the limit: 0.4 × 0.3 gives a range of -0.12 to 0.12.
		defaultSlope = Mathf.Clamp(defaultSlope, -maxSlope * 0.3f, maxSlope * 0.3f);
		slopeRandomness = Mathf.Clamp(slopeRandomness, -maxSlope, maxSlope);
		
		defaultTorque = Mathf.Clamp(defaultTorque, -maxTorque, maxTorque);
		torqueRandomness = Mathf.Clamp(torqueRandomness, -maxTorque, maxTorque);
		
		// Clamped from 1 to 3.
		elementCount = Mathf.Clamp(elementCount, 1, maxElementCount);
		obstacleProbability = Mathf.Clamp(obstacleProbability, 0.0f, maxObstacleProbability);
	}
}
