  using UnityEngine;

/// <summary>
/// Overview/hud/zone camera transform and properties
/// Assigned to GameCamera on zone switch
/// </summary>
public class CameraSettings : uLink.MonoBehaviour {
  
  /// <summary>
  /// Safe mode and LookRotation dereference this whenever cameraPosition is set, so it must be set
  /// with it.
  /// </summary>
  public Transform cameraLookAt;

  public Transform cameraPosition;

  /// <summary>
  /// A value of 0 means the camera keeps the field of view it had in Awake.
  /// </summary>
  public float fieldOfView;

  /// <summary>
  /// Written into projection matrix element [1,2], which shifts the image vertically.
  /// </summary>
  public float shear;

  public bool useSpring;

  public bool safeMode = true;

  public bool lookAtMode = true;

  /// <summary>
  /// Smoothing time in seconds used by SmoothDamp and Slerp.
  /// </summary>
  public float reachTime = 0.2f;

}
