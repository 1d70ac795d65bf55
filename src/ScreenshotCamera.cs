/*
 * Per-camera settings that Screenshot reads when rendering cameras to a texture.
 */
using UnityEngine;

public class ScreenshotCamera : MonoBehaviour {	
	public bool useOverrideLayers = false;
	public LayerMask overrideLayers;
	public bool includeInScreenshot = true;
}
