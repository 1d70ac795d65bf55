/*
 * Assembles the vehicle prefab in code and returns it: a 1000 kg rigidbody with network view and
 * interpolation, a Body/Chassis box collider, four wheel colliders, the driving scripts, four
 * suspensions and two stabilizer bars wired to those wheels, then camera, sound and collector
 * setups and a minimap icon. Each helper hangs named children off the prefab through
 * SceneBuilder.Child and fills the fields of the components it adds, and the wheel list Build
 * keeps is what ties each suspension and bar to the right wheel.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The vehicle prefab: body and physics, four wheels with suspensions and stabilizer bars, the
/// chassis collider, camera settings and camera modes, sounds, collector and minimap icon.
/// </summary>
public static class VehicleSceneBuilder
{
	public static GameObject Build()
	{
		GameObject prefab = EngineStandIn.MakePrefab("Vehicle");
		Rigidbody body = prefab.AddComponent<Rigidbody>();
		body.mass = 1000;
		// With engine gravity off, any downward pull on the body must come from the ConstantForce
		// added next or from the vehicle's own scripts.
		body.useGravity = false;
		prefab.AddComponent<ConstantForce>();
		prefab.AddComponent<uLink.NetworkView>();
		prefab.AddComponent<NetworkRigidbodyInterpolation>();
		prefab.AddComponent<Vehicle>().type = VehicleType.Default;

		BoxCollider chassis = SceneBuilder.Child<BoxCollider>(SceneBuilder.Child<Transform>(prefab, "Body").gameObject, "Chassis");
		// The box is 3.7 by 1 by 6 and raised 1.2, so its sides sit at x ±1.85 and its ends at z
		// ±3, just outside the wheels at x ±1.6 and z ±2.
		chassis.size = new Vector3(3.7f, 1, 6);
		chassis.transform.localPosition = new Vector3(0, 1.2f, 0);
		chassis.gameObject.tag = "VehicleChassis";

		// Index order matters below: VehicleWheelController steers only wheels ahead of the centre
		// (indices 0 and 1, at z = 2), and the bars pair wheel 0 with 1 and wheel 2 with 3.
		List<VehicleWheel> wheels = new List<VehicleWheel>();
		for (int i = 0; i < 4; i++)
			wheels.Add(Wheel(prefab, i));
		prefab.AddComponent<VehiclePhysics>();
		// Added after the four wheels; its Awake collects the VehicleWheel components under the
		// object.
		prefab.AddComponent<VehicleWheelController>();
		prefab.AddComponent<VehicleRespawner>();
		prefab.AddComponent<VehicleGraphics>().boostParent = SceneBuilder.Child<Transform>(prefab, "Boost");

		GameObject suspensionModel = EngineStandIn.MakePrefab("Suspension");
		SceneBuilder.Child<Animation>(suspensionModel, "Model");
		// Each suspension links wheel i to the chassis transform, and all four share the one
		// suspension model object.
		for (int i = 0; i < 4; i++)
		{
			VehicleSuspension suspension = prefab.AddComponent<VehicleSuspension>();
			suspension.wheel = wheels[i];
			suspension.chassisConnector = chassis.transform;
			suspension.suspensionModelPrefab = suspensionModel;
		}
		// Steps by two: i = 0 pairs the front wheels 0 (left, x = -1.6) and 1 (right), and i = 2
		// pairs the rear wheels 2 and 3.
		for (int i = 0; i < 4; i += 2)
		{
			VehicleStabilizerBar bar = prefab.AddComponent<VehicleStabilizerBar>();
			bar.leftWheel = wheels[i];
			bar.rightWheel = wheels[i + 1];
		}

		Camera(prefab);
		prefab.AddComponent<VehicleCollector>();
		Sound(prefab);
		Collector(prefab);
		prefab.AddComponent<MiniMapIcon>();
		return prefab;
	}

	/// <summary>
	/// Front pair first, left before right; the visuals child holds the suspension's end.
	/// </summary>
	static VehicleWheel Wheel(GameObject prefab, int index)
	{
		WheelCollider collider = SceneBuilder.Child<WheelCollider>(prefab, "Wheel" + index);
		// An even index goes left and an odd one right, and an index under 2 goes to the front;
		// index 3, for example, gives (1.6, 0.6, -2), the rear right wheel.
		collider.transform.localPosition = new Vector3(index % 2 == 0 ? -1.6f : 1.6f, 0.6f, index < 2 ? 2 : -2);
		// With radius and suspension travel both 0.4, VehicleWheel's ground ray reaches 0.8 below
		// the collider's position.
		collider.radius = collider.suspensionDistance = 0.4f;
		VehicleWheel wheel = collider.gameObject.AddComponent<VehicleWheel>();
		wheel.side = index % 2 == 0 ? WheelPosition.Inverse : WheelPosition.Normal;
		VehicleWheelVisuals visuals = SceneBuilder.Child<VehicleWheelVisuals>(collider.gameObject, "Visuals");
		visuals.suspensionConnector = SceneBuilder.Child<Transform>(visuals.gameObject, "Connector");
		return wheel;
	}

	/// <summary>
	/// The settings the game camera follows, moved by the camera modes' targets: behind the car in
	/// Normal, around it in Orbit.
	/// </summary>
	static void Camera(GameObject prefab)
	{
		Transform pivot = SceneBuilder.Child<Transform>(prefab, "CameraPivot");
		CameraSettings settings = prefab.AddComponent<CameraSettings>();
		settings.cameraPosition = SceneBuilder.Child<Transform>(pivot.gameObject, "CameraPosition");
		settings.cameraLookAt = SceneBuilder.Child<Transform>(pivot.gameObject, "CameraLookAt");

		Transform targets = SceneBuilder.Child<Transform>(prefab, "Targets");
		// Each offset is the local position of that mode's Target: Normal sits 5 up and 15 back,
		// Orbit 20 up and 30 back.
		Mode(targets, VehicleCameraModeType.Normal, new Vector3(0, 5, -15));
		Mode(targets, VehicleCameraModeType.Orbit, new Vector3(0, 20, -30));
		VehicleCamera camera = prefab.AddComponent<VehicleCamera>();
		// The camera cycles through the modes in this order, starting with Normal.
		camera.cycleModes = new VehicleCameraModeType[] { VehicleCameraModeType.Normal, VehicleCameraModeType.Orbit };
		camera.rotationLookAt = pivot;
		camera.targetsPivot = targets;
	}

	static void Mode(Transform targets, VehicleCameraModeType type, Vector3 offset)
	{
		VehicleCameraMode mode = SceneBuilder.Child<VehicleCameraMode>(targets.gameObject, type.ToString());
		mode.type = type;
		mode.fieldOfView = 60;
		mode.lerpSpeed = 5;
		// The car and bird targets are one transform, so the same target serves both driving and
		// flying.
		mode.carCameraTarget = mode.birdCameraTarget = SceneBuilder.Child<Transform>(mode.gameObject, "Target");
		mode.carCameraTarget.localPosition = offset;
		mode.lookAt = SceneBuilder.Child<Transform>(mode.gameObject, "LookAt");
		// The look point is 1 up and 5 ahead in the mode's local space, whatever the offset.
		mode.lookAt.localPosition = new Vector3(0, 1, 5);
	}

	static void Sound(GameObject prefab)
	{
		VehicleSound sound = prefab.AddComponent<VehicleSound>();
		GameObject sources = SceneBuilder.Child<Transform>(prefab, "Sounds").gameObject;
		sound.boostSound = SceneBuilder.Child<AudioSource>(sources, "Boost");
		sound.takeoffSound = SceneBuilder.Child<AudioSource>(sources, "Takeoff");
		sound.skidSound = SceneBuilder.Child<AudioSource>(sources, "Skid");
		sound.windSound = SceneBuilder.Child<AudioSource>(sources, "Wind");
		sound.collisionStaySound = SceneBuilder.Child<AudioSource>(sources, "CollisionStay");
		// Both collision lists hold the same clip twice.
		sound.wheelCollisionSounds = new List<AudioClip>() { SceneBuilder.clip, SceneBuilder.clip };
		sound.collisionSounds = new AudioClip[] { SceneBuilder.clip, SceneBuilder.clip };
	}

	static void Collector(GameObject prefab)
	{
		VehicleCollectorVisual visual = SceneBuilder.Child<VehicleCollectorVisual>(prefab, "Collector");
		visual.cubePivot = SceneBuilder.Child<Transform>(visual.gameObject, "CubePivot");
		visual.physicalObj = SceneBuilder.Child<Transform>(visual.gameObject, "Cube").gameObject;
		visual.decoParticles = new ParticleSystem[] { SceneBuilder.Child<ParticleSystem>(visual.gameObject, "Deco") };
		visual.blackParticles = SceneBuilder.Child<ParticleSystem>(visual.gameObject, "Black");
		// Collecting and losing play the same clip.
		visual.collectClip = visual.loseClip = SceneBuilder.clip;
		visual.collectedLoopSound = SceneBuilder.Child<AudioSource>(visual.gameObject, "Loop");
	}
}
