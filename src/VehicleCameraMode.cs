/*
 * Holds one camera mode's targets, look-at point, field of view, up-vector choice and easing speed
 * for VehicleCamera.
 */
using UnityEngine;
using uLink;


public class VehicleCameraMode : uLink.MonoBehaviour {

    public VehicleCameraModeType type;
    public Transform carCameraTarget;
    public Transform birdCameraTarget;
    public Transform lookAt;

    public float fieldOfView;
    public CameraUpVector upVector;
    public float lerpSpeed = 1.0f;
}
