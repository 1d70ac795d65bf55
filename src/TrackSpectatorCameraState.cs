/*
 * Positions a track overview camera from the track bounds each frame. It eases the look-at point
 * toward the bounds center and the local camera position toward a height and distance scaled to
 * the track. It needs a CameraSettings component on the same object.
 */
using UnityEngine;

public class TrackSpectatorCameraState : MonoBehaviour {

	public float minDistance = 100;
	
	private Vector3 targetCameraPositionLocal;
	private Vector3 targetLookAt;

	public float yOffset;
	public float lookatYOffset;
	public float distanceOffset;

	private CameraSettings cameraSettings;

	void Awake() {
		cameraSettings = GetComponent<CameraSettings>();
	}

	// Use this for initialization
	void Start () {
		targetLookAt = transform.position;
		targetCameraPositionLocal = cameraSettings.cameraPosition.localPosition;
	}
	
	// Update is called once per frame
	void Update () {

		Bounds trackBounds = Track.manager.bounds;
		targetLookAt = trackBounds.center + Vector3.up * lookatYOffset;
		
		targetCameraPositionLocal.x = 0;
		targetCameraPositionLocal.y = ((trackBounds.extents.y/2)+yOffset);
		// The distance never drops below minDistance; e.g. extents 300 by 80 with minDistance 100
		// give 300 plus distanceOffset.
		targetCameraPositionLocal.z = Mathf.Max(trackBounds.extents.x, trackBounds.extents.z, minDistance) + distanceOffset;

		cameraSettings.cameraLookAt.position = Vector3.Lerp(cameraSettings.cameraLookAt.position, targetLookAt, Time.deltaTime);
		cameraSettings.cameraPosition.localPosition = Vector3.Lerp(cameraSettings.cameraPosition.localPosition, targetCameraPositionLocal, Time.deltaTime);

	}
}
