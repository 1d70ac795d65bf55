/*
 * Marks a spectator camera spot with an optional separate camera position transform.
 */
using UnityEngine;

public class SpectatorCameraState : uLink.MonoBehaviour {
	public Transform cameraPosition;
	
}
