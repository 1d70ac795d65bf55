/*
 * Drives the scene's vehicle on a straight track: a start piece, a 150-unit piece with a
 * checkpoint and a plain 150-unit piece. The constructor builds the track, puts a recording game
 * mode in place, spawns a local player's vehicle at the first spawn point and switches it to car
 * mode. Tests then feed keyboard lines and step frames of 0.05 seconds, checking position, state,
 * checkpoint events, sounds, camera and minimap. Distances are measured along the start piece's
 * forward axis, which for this straight track is the length driven.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The scene's vehicle, spawned for a local player on a straight generated track and driven by
/// keyboard lines.
/// </summary>
public class VehicleTests
{
	/// <summary>
	/// A game mode that keeps every checkpoint event it receives, so tests can see what reached the
	/// mode.
	/// </summary>
	class RecordingMode : GameMode
	{
		public List<CheckpointTriggerEvent> checkpoints = new List<CheckpointTriggerEvent>();

		void Event_OnCheckPointTriggerEnter(CheckpointTriggerEvent evt) { checkpoints.Add(evt); }
	}

	readonly RecordingMode mode;
	readonly Vehicle vehicle;

	public VehicleTests()
	{
		TrackScene.Build();
		mode = new GameObject("Mode").AddComponent<RecordingMode>();
		// Installed before the track is built, so checkpoint events from this track go to the
		// recording mode.
		Game.gameModeManager.Internal_InitGameMode(mode);
		Track.builder.CreateStart();
		Track.queue.RequestGenerated(0, 0, 0, 150, new List<TrackAttachmentType>() { TrackAttachmentType.Checkpoint });
		Track.queue.RequestGenerated(0, 0, 0, 150);
		TrackScene.BuildQueued();

		Game.playerManager.SpawnPlayerObject();
		vehicle = Game.playerManager.players[0].SpawnAvatar(VehicleType.Default, Vector3.zero, Quaternion.identity);
		// Lets the vehicle settle for 0.1 seconds before it is switched to car mode.
		Frames(0.1f);
		vehicle.SetStatus(VehicleState.Car);
	}

	static void Frames(float seconds)
	{
		// Steps frames of 0.05 seconds until the requested time is covered: Frames(0.05f) is one
		// frame, and Frames(6) is about 120.
		for (float t = 0; t < seconds; t += 0.05f)
			EngineStandIn.Frame(0.05f);
	}

	float DistanceAlongTrack(Vector3 position)
	{
		Transform start = Track.manager.firstElement.transform;
		// Offset from the start piece projected onto its forward axis. A point 30 units ahead and
		// 5 to the side gives 30.
		return Vector3.Dot(position - start.position, start.forward);
	}

	/// <summary>
	/// Holds Accelerate until the vehicle is that far along the track.
	/// </summary>
	void DriveTo(float distance)
	{
		EngineStandIn.FeedInput("hold UpArrow");
		// Gives up after 20 seconds of frames (400 steps) if the distance is never reached, so the
		// caller's assertions report the failure.
		for (float t = 0; t < 20 && DistanceAlongTrack(vehicle.transform.position) < distance; t += 0.05f)
			Frames(0.05f);
	}

	[Fact]
	public void AcceleratingDrivesAlongTheTrackOnItsWheelsIntoTheNextElements()
	{
		List<TrackElement> entered = new List<TrackElement>();
		Track.manager.OnEnterNewLevelElement += (v, element) => entered.Add(element);
		Transform spawn = Track.manager.firstElement.spawn.spawnPoints[0];
		Assert.True(Vector3.Distance(spawn.position, vehicle.transform.position) < 0.01f);

		EngineStandIn.FeedInput("hold UpArrow");
		Frames(6);

		VehicleWheelController wheels = vehicle.GetComponent<VehicleWheelController>();
		Assert.True(DistanceAlongTrack(vehicle.transform.position) > 150);
		Assert.True(wheels.grounded);
		// The elements entered must be the first ones of the track, in track order, and the wheels
		// must report the last of them as the current element.
		Assert.Equal(Track.manager.trackElements.GetRange(0, entered.Count), entered);
		Assert.Same(Track.manager.trackElements[entered.Count - 1], wheels.currentLevelElement);
		Assert.True(entered.Count >= 2);
		// On the road, upright and still in its lane.
		Assert.InRange(vehicle.transform.position.y, -0.5f, 0.5f);
		Assert.True(Vector3.Dot(vehicle.transform.up, Vector3.up) > 0.99f);
		Assert.Equal(spawn.position.x, vehicle.transform.position.x, 0);
		Assert.True(vehicle.GetComponent<VehiclePhysics>().speed > 40);
	}

	[Fact]
	public void FlyOpensTheWingsAtSpeedOnlyWhenEnabledAndLandingFoldsThem()
	{
		vehicle.wingsEnabled = false;
		// Accelerates for 3 seconds and then holds Space. With wings disabled the vehicle must
		// still be a car at 3.5 seconds.
		EngineStandIn.FeedInput("hold UpArrow\nwait 3\nhold Space");
		Frames(3.5f);
		Assert.Equal(VehicleState.Car, vehicle.currentState);

		vehicle.wingsEnabled = true;
		// With wings enabled and Space still held, the next frames must turn the vehicle into a
		// bird.
		EngineStandIn.FeedInput("release UpArrow");
		Frames(0.1f);
		Assert.Equal(VehicleState.Bird, vehicle.currentState);

		EngineStandIn.FeedInput("release");
		// Up to 10 seconds for the vehicle to come down; it must land as a car with its wheels
		// grounded.
		for (float t = 0; t < 10 && vehicle.currentState == VehicleState.Bird; t += 0.1f)
			Frames(0.1f);
		Assert.Equal(VehicleState.Car, vehicle.currentState);
		Assert.True(vehicle.GetComponent<VehicleWheelController>().grounded);
	}

	[Fact]
	public void DrivingThroughACheckpointReachesTheGameMode()
	{
		CheckpointElement checkpoint = Assert.Single(CheckpointElement.checkpoints);
		float at = DistanceAlongTrack(checkpoint.trigger.transform.position);
		// Ten units before the trigger no event must have reached the mode, and ten units past it
		// exactly one.
		DriveTo(at - 10);
		Assert.Empty(mode.checkpoints);

		DriveTo(at + 10);
		CheckpointTriggerEvent passed = Assert.Single(mode.checkpoints);
		Assert.Same(vehicle, passed.vehicle);
		Assert.Same(checkpoint, passed.checkpoint);
		// The checkpoint belongs to element 1, the first 150-unit piece.
		Assert.Same(Track.manager.trackElements[1], checkpoint.transform.root.GetComponent<TrackElement>());
	}

	[Fact]
	public void RespawnButtonPutsTheVehicleAtTheLastCheckpointsElementFrozenForASecond()
	{
		// Driving to 300 units puts the vehicle on element 2, past the checkpoint.
		DriveTo(300);
		Assert.Same(Track.manager.trackElements[2], vehicle.GetComponent<VehicleWheelController>().currentLevelElement);

		EngineStandIn.FeedInput("Backspace");
		Frames(0.1f);
		// The respawn must be exact to 0.01 units at the spawn point of element 1, the
		// checkpoint's element, with zero velocity and the Freeze state.
		Transform spawn = Track.manager.trackElements[1].spawn.spawnPoints[0];
		Assert.True(Vector3.Distance(spawn.position, vehicle.transform.position) < 0.01f);
		Assert.Equal(Vector3.zero, vehicle.rigidbody.velocity);
		Assert.Equal(VehicleState.Freeze, vehicle.currentState);

		// One second later the vehicle is a car again.
		Frames(1);
		Assert.Equal(VehicleState.Car, vehicle.currentState);
	}

	/// <summary>
	/// A hit of one of the vehicle's colliders against another, sent as the physics engine sends it.
	/// </summary>
	static void Hit(Component target, Collider own, Collider with)
	{
		// One contact at the own collider's position, with a relative velocity of 30 along z,
		// given to OnCollisionEnter the way the physics engine passes a collision.
		ContactPoint contact = new ContactPoint { point = own.transform.position, thisCollider = own, otherCollider = with };
		Collision collision = new Collision { contacts = new[] { contact }, relativeVelocity = new Vector3(0, 0, 30) };
		target.SendMessage("OnCollisionEnter", collision);
	}

	[Fact]
	public void EachStrongImpactPlaysASoundAlsoWhenTheVehicleHasASingleClipForIt()
	{
		VehicleSound sound = vehicle.GetComponent<VehicleSound>();
		AudioClip crash = AudioClip.Create("crash", 44100, 1, 44100, false, false);
		AudioClip bump = AudioClip.Create("bump", 44100, 1, 44100, false, false);
		// Each sound list holds just one clip, which the test requires to still play on every hit.
		sound.collisionSounds = new[] { crash };
		sound.wheelCollisionSounds = new List<AudioClip>() { bump };
		VehicleWheel wheel = vehicle.GetComponentInChildren<VehicleWheel>();

		// Two obstacles, each hitting both the body and a wheel: two body hits and two wheel hits.
		foreach (string wall in new[] { "Wall", "Rock" })
		{
			Collider with = new GameObject(wall).AddComponent<BoxCollider>();
			Hit(vehicle, vehicle.GetComponentInChildren<BoxCollider>(), with);
			Hit(wheel, wheel.collider, with);
		}

		AudioSource[] playing = vehicle.GetComponentsInChildren<AudioSource>();
		// Two sources must hold the crash clip and two the bump clip, one per hit.
		Assert.Equal(2, System.Array.FindAll(playing, source => source.clip == crash).Length);
		Assert.Equal(2, System.Array.FindAll(playing, source => source.clip == bump).Length);
	}

	[Fact]
	public void CameraSwitchedToItsSpringDuringAPauseKeepsItsPlace()
	{
		Display.cameraManager.ShowMainCamera(false);
		GameCamera camera = vehicle.player.playerCamera;
		Frames(0.1f);
		// Paused at time scale 0: a frame of no time.
		EngineStandIn.Frame(0f);
		camera.settings.useSpring = true;
		EngineStandIn.Frame(0f);
		Frames(0.5f);
		Vector3 offset = camera.camera.transform.localPosition;
		// After half a second of normal frames the camera's offset must hold no NaN component.
		Assert.False(float.IsNaN(offset.x + offset.y + offset.z));
	}

	[Fact]
	public void MinimapIconThatWaitedForTheMinimapDrawsOnceItIsThere()
	{
		Minimap minimap = Display.minimap;
		// The minimap is removed while the icon starts and then put back, and the next frames must
		// print no exception.
		Display.minimap = null;
		new GameObject("Icon").AddComponent<MiniMapIcon>();
		Frames(0.1f);
		Display.minimap = minimap;
		Assert.DoesNotContain("Exception", SceneTests.Logged(() => Frames(0.1f)));
	}
}
