using UnityEngine;

/// <summary>
/// Rotates the pillar to follow the middle section of the track element it belongs to.
/// </summary>
public class Pillar : uLink.MonoBehaviour {

    public Transform rotationObject;

	// Use this for initialization
	void Start()
    {
        TrackElement te = transform.root.GetComponent<TrackElement>();

        // Middle section index, as the pillar is placed: 5 sections give index 2, 4 give index 2
        // and 1 gives index 0.
        int midIndex = Mathf.FloorToInt(te.sections.Length / 2f);
        Matrix4x4 mat = te.transform.localToWorldMatrix * te.sections[midIndex];
        Vector3 forward = mat.MultiplyVector(Vector3.forward);
        Vector3 normal = mat.MultiplyVector(Vector3.up);

        // Adds a 90 degree turn about the section's up axis.
        rotationObject.rotation = Quaternion.LookRotation(forward, normal) * Quaternion.Euler(0, 90, 0);
    }
}
