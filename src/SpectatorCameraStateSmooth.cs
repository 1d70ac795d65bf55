/*
 * Eases two transforms toward the chosen spectator state each frame: the smoothed camera toward
 * the state's camera position, and the look-at point toward the state's own position. Each frame
 * covers about twice deltaTime of the remaining gap.
 */
using UnityEngine;

public class SpectatorCameraStateSmooth : uLink.MonoBehaviour {

	public SpectatorCameraState targetSpectatorCamera;

	public Transform smoothCameraPosition; 
	public Transform smoothLookAt; 

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

		if(targetSpectatorCamera && targetSpectatorCamera.cameraPosition) {
			smoothCameraPosition.position = Vector3.Lerp(smoothCameraPosition.position, targetSpectatorCamera.cameraPosition.position, 2*Time.deltaTime);
		}

		if(targetSpectatorCamera) {
			smoothLookAt.position = Vector3.Lerp(smoothLookAt.position, targetSpectatorCamera.transform.position, 2*Time.deltaTime);
		}
	}
}
