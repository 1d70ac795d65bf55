/*
 * Drives the vehicle's camera rig each LateUpdate: it rotates rotationLookAt and the normal
 * CameraSettings transforms toward the vehicle's travel direction and eases their positions toward
 * the current VehicleCameraMode's targets. The mode is picked from child VehicleCameraMode
 * components and cycled by the local player's camera button. The up vector comes from the mode,
 * else from the current track piece's definition, else world up, and is smoothed in
 * smoothUpVector. Collisions from the vehicle body and its wheels become shakes on the player's
 * camera.
 */
using UnityEngine;


public class VehicleCamera : uLink.MonoBehaviour {

    public VehicleCameraModeType[] cycleModes;
    public Transform rotationLookAt;
    VehicleCameraMode[] vehicleCameraModes;
    VehicleCameraMode currentVehicleCameraMode;

    Vehicle vehicle;
    VehiclePhysics physics;
    /// <summary>
    /// An override, when set, wins over the normal settings; this script only ever moves the normal
    /// settings' transforms.
    /// </summary>
    public CameraSettings activeSettings {
        get {
            if(overrideSettings)
                return overrideSettings;
            else
                return normalSettings;
        }
    }
    CameraSettings normalSettings;
    CameraSettings overrideSettings;

    public Transform targetsPivot;

    VehicleWheelController wheels;

    void Awake() {
        vehicle = GetComponent<Vehicle>();
        physics = GetComponent<VehiclePhysics>();
        wheels = GetComponent<VehicleWheelController>();

        vehicleCameraModes = GetComponentsInChildren<VehicleCameraMode>();
        normalSettings = GetComponent<CameraSettings>();

        vehicle.CollisionEnter += OnVehicleCollisionEnter;
        wheels.OnWheelCollisionEnter += OnWheelCollisionEnter;
        vehicle.OnStateChange += OnStateChange;

        // Throws if no child mode has type Normal, so every camera rig needs one.
        SetMode(VehicleCameraModeType.Normal);
    }

    void Start() {
        
    }

    void OnStateChange(VehicleState newState) {
        
    }

    void OnDestroy() {
        if(vehicle)
            vehicle.CollisionEnter -= OnVehicleCollisionEnter;
        if(wheels)
            wheels.OnWheelCollisionEnter -= OnWheelCollisionEnter;
    }

    /// <summary>
    /// Wheel hits shake at a quarter of the strength of body hits (0.5 against 2) and start
    /// counting from a lower force of 5.
    /// </summary>
    void OnWheelCollisionEnter(VehicleWheel wheel, Collision collision) {
        HitShake(collision, 0.5f, 5, 10);
    }

    void OnVehicleCollisionEnter(Collision collision) {
        HitShake(collision, 2, 7, 10);
    }

    /// <summary>
    /// The shake points against the relative velocity, scaled from 0 at minForce to 1 at maxForce:
    /// a body hit at speed 8.5 with range 7 to 10 gives 0.5, times 2 gives a push of length 1.
    /// </summary>
    void HitShake(Collision collision, float outputMultiplier, float minForce, float maxForce) {
        if(!vehicle.player || !vehicle.player.playerCamera)
            return;

        Vector3 direction = -collision.relativeVelocity.normalized * Mathf.InverseLerp(minForce, maxForce, collision.relativeVelocity.magnitude);

        vehicle.player.playerCamera.Shake(direction * outputMultiplier);
    }

    /// <summary>
    /// Called only for a local player (localId not -1); moves to the entry after the current mode's
    /// type, wrapping to 0, also starts at 0 if the type is not listed, and needs at least one
    /// entry in cycleModes.
    /// </summary>
    void NextMode() {
        int nextModeIndex = 0;
        for(int i = 0; i < cycleModes.Length; i++){
            if(cycleModes[i] == currentVehicleCameraMode.type) {
                nextModeIndex = i + 1;
                if(nextModeIndex >= cycleModes.Length)
                    nextModeIndex = 0;
            }
        }
        SetMode(cycleModes[nextModeIndex]);
    }

    public void OverrideSettings(CameraSettings newSettings) {
        overrideSettings = newSettings;
    }

    public void ClearOverride() {
        overrideSettings = null;
    }

    public void SetMode(VehicleCameraModeType cameraModeType) {
        foreach(VehicleCameraMode mode in vehicleCameraModes) {
            if(mode.type == cameraModeType) {
                currentVehicleCameraMode = mode;
                return;
            }
        }
        throw new UnityException("Camera mode not found");
    }

    void LateUpdate() {
        if(vehicle.player && vehicle.player.localId != -1) {
            if(vehicle.player.inputDevice && vehicle.player.inputDevice.GetButtonDown(ButtonType.Camera)) {
                NextMode();
            }
        }

        // Eases the up vector by Time.deltaTime * 10 each frame, about a sixth of the remaining
        // turn at 60 fps.
        smoothUpVector = Vector3.Slerp(smoothUpVector, CalcUpVector(), Time.deltaTime * 10);

        Quaternion addRot = CalcRotation();
        rotationLookAt.rotation = addRot;
        normalSettings.cameraPosition.rotation = addRot;

        // Outside TrackNormal the pivot keeps only its yaw and positions are eased in world space;
        // on TrackNormal they are eased in each parent's local space, so they follow the parent's
        // motion and only the offset is smoothed.
        if(GetUpVectorType() != CameraUpVector.TrackNormal) {
            targetsPivot.rotation = Quaternion.Euler(0, targetsPivot.rotation.eulerAngles.y, 0);
            normalSettings.cameraPosition.position = Vector3.Lerp(normalSettings.cameraPosition.position, GetTargetTransform().position, Time.deltaTime * currentVehicleCameraMode.lerpSpeed);
            normalSettings.cameraLookAt.position = Vector3.Lerp(normalSettings.cameraLookAt.position, currentVehicleCameraMode.lookAt.position, Time.deltaTime * currentVehicleCameraMode.lerpSpeed);
        } else {
            normalSettings.cameraPosition.localPosition = Vector3.Lerp(normalSettings.cameraPosition.localPosition, normalSettings.cameraPosition.parent.InverseTransformPoint(GetTargetTransform().position), Time.deltaTime * currentVehicleCameraMode.lerpSpeed);
            normalSettings.cameraLookAt.localPosition = Vector3.Lerp(normalSettings.cameraLookAt.localPosition, normalSettings.cameraLookAt.parent.InverseTransformPoint(currentVehicleCameraMode.lookAt.position), Time.deltaTime * currentVehicleCameraMode.lerpSpeed);
        }

        normalSettings.fieldOfView = currentVehicleCameraMode.fieldOfView;
    }

    public void HardReset() {
        // smoothUpVector is set first because CalcRotation reads it.
        smoothUpVector = CalcUpVector();
        targetsPivot.rotation = Quaternion.identity;

        rotationLookAt.rotation = CalcRotation();
        normalSettings.cameraPosition.rotation = CalcRotation();
        normalSettings.cameraPosition.localPosition = normalSettings.cameraPosition.parent.InverseTransformPoint(GetTargetTransform().position);
        normalSettings.cameraLookAt.localPosition = normalSettings.cameraLookAt.parent.InverseTransformPoint(currentVehicleCameraMode.lookAt.position);

        normalSettings.fieldOfView = currentVehicleCameraMode.fieldOfView;
    }

    Transform GetTargetTransform() {
        switch(vehicle.currentState) {
        case VehicleState.Car:
        case VehicleState.Freeze:
            return currentVehicleCameraMode.carCameraTarget;
        case VehicleState.Bird:
            return currentVehicleCameraMode.birdCameraTarget;
        }
        // Any other state targets the active settings' own camera position, which holds the normal
        // camera still unless an override is set.
        return activeSettings.cameraPosition;
    }

    Vector3 CalcUpVector() {
        CameraUpVector type = GetUpVectorType();
        if(type == CameraUpVector.World)
            return Vector3.up;
        if(type == CameraUpVector.TrackNormal)
            return physics.trackNormal;
        if(type == CameraUpVector.Vehicle)
            return vehicle.transform.up;

        return Vector3.up;
    }

    CameraUpVector GetUpVectorType() {
        // overrides
        if(!currentVehicleCameraMode)
            return CameraUpVector.Undefined;

        // Priority: the mode's own up vector, then the up vector defined for the prefab type of
        // the track piece under the wheels, else Undefined, which CalcUpVector treats as world up.
        if(currentVehicleCameraMode.upVector != CameraUpVector.Undefined)
            return currentVehicleCameraMode.upVector;

        if(wheels.currentLevelElement && wheels.currentLevelElement.trackData is TrackElementPrefabData) {
            TrackPrefabDefinition m = Track.definitions.GetPrefab((wheels.currentLevelElement.trackData as TrackElementPrefabData).prefabType);
            if(m.cameraUpVector != CameraUpVector.Undefined)
                return m.cameraUpVector;
        }
        return CameraUpVector.Undefined;
    }

    Vector3 smoothUpVector;
    Quaternion CalcRotation() {
        Quaternion unsmoothRotation = Quaternion.LookRotation(vehicle.transform.forward, smoothUpVector);
        switch(vehicle.currentState) {
        case VehicleState.Car:
        case VehicleState.Freeze:
            if(physics.smoothVelocity.magnitude > 0.01f) {
                // Blends from the vehicle's facing toward its smoothed velocity by speed: 6 or
                // less gives 0, 16 gives 0.5, 26 or more gives 1.
                float dynamicLerp = Mathf.Clamp01(-0.3f + physics.smoothVelocity.magnitude / 20);
                Quaternion smoothRotation = Quaternion.LookRotation(physics.smoothVelocity, smoothUpVector);

                return Quaternion.Slerp(unsmoothRotation, smoothRotation, dynamicLerp);
            }
            break;
        case VehicleState.Bird:
            // The direction comes from smoothTrackVelocity, so its own length is checked.
            if(physics.smoothTrackVelocity.magnitude > 0.01f)
                return Quaternion.LookRotation(physics.smoothTrackVelocity, smoothUpVector);
            break;
        }
        return unsmoothRotation;
    }
}
