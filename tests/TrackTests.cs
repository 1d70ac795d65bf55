/*
 * Checks how the track is built, saved and reloaded in a scene that each test builds afresh.
 * Requests are put on Track.queue and turned into elements either by TrackScene.BuildQueued or by
 * stepping frames. The element list in Track.manager is then inspected by index, with index 0
 * being the start created by CreateStart. Loads run over several frames, so LoadAndWait steps
 * until TrackLoadManager reports it is done. Saved files go to a temporary folder set in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class TrackTests
{
	public TrackTests()
	{
		TrackScene.Build();
		// Tracks written by a test land under the system temp folder, in a folder kept apart from
		// the scene tests' folder.
		EngineStandIn.persistentDataPath = Path.Combine(Path.GetTempPath(), "track-tests");
	}

	static void LoadAndWait(System.Action load)
	{
		load();
		// Up to 200 frames of 0.1 seconds (20 seconds of game time); the assertion after the loop
		// fails a load that never finishes.
		for (int i = 0; i < 200 && TrackLoadManager.isLoading; i++)
			EngineStandIn.Frame(0.1f);
		Assert.False(TrackLoadManager.isLoading);
	}

	[Fact]
	public void GeneratedRequestIsBuiltOnFromTheEndOfThePreviousElement()
	{
		Track.builder.CreateStart();
		Track.queue.RequestGenerated(0.4f, 0, 0, 100);
		TrackScene.BuildQueued();

		Assert.Equal(2, Track.manager.trackElementCount);
		TrackElement first = Track.manager.firstElement, second = Track.manager.lastElement;
		// The new piece must start where the previous one ends and face the same way, to within
		// 0.01 units and 0.1 degrees.
		Assert.True(Vector3.Distance(first.endPoint.position, second.transform.position) < 0.01f);
		Assert.True(Vector3.Angle(first.endPoint.forward, second.transform.forward) < 0.1f);
		// A curve of 0.4 degrees per unit over 100 units turns the end 40 degrees to the right.
		Assert.Equal(40f, Vector3.Angle(second.transform.forward, second.endPoint.forward), 0);
		// More than 10 units of sideways offset along the piece's own right axis shows that the 40
		// degree turn bends right.
		Assert.True(Vector3.Dot(second.endPoint.position - second.transform.position, second.transform.right) > 10f);
		// A section line length of 100 matches the 100 units requested.
		Assert.Equal(100f, second.sectionsLineLength, 0);
		Assert.True(first.HasAttachment(TrackAttachmentType.StartCap));
	}

	[Fact]
	public void BlockedRequestIsBridgedWithCorrectedGapPieces()
	{
		Track.builder.CreateStart();
		TrackScene.BuildQueued();
		GameObject wall = new GameObject("Wall", typeof(BoxCollider));
		wall.GetComponent<BoxCollider>().size = new Vector3(200, 200, 40);
		// The wall's centre is 80 units ahead of the track end. It is 40 deep, so it spans 60 to
		// 100 units ahead, across the path of a straight 100-unit piece.
		wall.transform.position = Track.end.transform.position + Track.end.transform.forward * 80;

		Track.queue.RequestGenerated(0, 0, 0, 100);
		// A single frame is enough for the queue to replace the blocked request with corrected
		// ones.
		EngineStandIn.Frame(0.1f);

		List<TrackRequest> rest = Track.queue.requestQueue;
		// The blocked request is now three corrected requests, and the first is gap-shaped; they
		// become elements 1 to 3, a gap start, a gap-shaped piece and a gap end.
		Assert.Equal(3, rest.Count);
		Assert.All(rest, request => Assert.True((request as DynamicTrackRequest).isCorrected));
		Assert.Equal(TrackShapeType.Gap, (rest[0] as GeneratedTrackRequest).shape);
		TrackScene.BuildQueued();

		TrackElement gapStart = Track.manager.trackElements[1];
		Assert.Equal(TrackPrefabType.GapStart, (gapStart.trackData as TrackElementPrefabData).prefabType);
		Assert.Equal(TrackShapeType.Gap, Track.manager.trackElements[2].trackData.startShape);
		Assert.Equal(TrackPrefabType.GapEnd, (Track.manager.trackElements[3].trackData as TrackElementPrefabData).prefabType);
		// The gap reaches past the wall.
		float wallEnd = Vector3.Dot(wall.transform.position - gapStart.transform.position, gapStart.transform.forward) + 20;
		Assert.True(Vector3.Dot(Track.manager.trackElements[3].transform.position - gapStart.transform.position, gapStart.transform.forward) > wallEnd);
	}

	[Fact]
	public void ShapeChangeIsBuiltThroughItsChangerAndNothingPastAPause()
	{
		Track.builder.CreateStart();
		// The queued order is a shape change, a straight piece, a pause and a second straight
		// piece.
		Track.queue.RequestShapeChange(TrackShapeType.MediumWall);
		Track.queue.RequestGenerated(0, 0, 0, 100);
		Track.queue.RequestPause();
		Track.queue.RequestGenerated(0, 0, 0, 100);
		// Sixty frames of 0.1 seconds give the queue time to build everything it is going to
		// build.
		for (int i = 0; i < 60; i++)
			EngineStandIn.Frame(0.1f);

		// Three elements: the start, the DefaultToWall changer and the piece built in the new
		// MediumWall shape. The piece queued after the pause is not built, and exactly one request
		// stays queued.
		Assert.Equal(3, Track.manager.trackElementCount);
		Assert.Equal(TrackPrefabType.DefaultToWall, (Track.manager.trackElements[1].trackData as TrackElementPrefabData).prefabType);
		Assert.Equal(TrackShapeType.MediumWall, Track.manager.lastElement.trackData.startShape);
		Assert.Single(Track.queue.requestQueue);
	}

	[Fact]
	public void WrittenTrackLoadsBackWithItsElementsRocksAndMedalTimes()
	{
		Track.builder.CreateStart();
		// Angle, slope, torque and length are -0.4, 0.2, 0 and 150, with a checkpoint attached, so
		// the reload can be compared value by value.
		Track.queue.RequestGenerated(-0.4f, 0.2f, 0, 150, new List<TrackAttachmentType>() { TrackAttachmentType.Checkpoint });
		TrackScene.BuildQueued();
		Track.environment.CreateObject(EnvironmentObjectType.Rock, new Vector3(100, -50, 100), Quaternion.Euler(0, 30, 0), Vector3.one * 2);
		TrackData data = TrackLoadManager.GetCurrentSceneData();
		data.medalTimes = new float[] { 40, 30, 20 };
		// Medal times are set on the data after it is read from the scene, so only the written
		// file can carry them back.
		TrackLoadManager.WriteToFile("mine", data, null);
		Assert.True(TrackLoadManager.TrackExists("mine"));
		Vector3 endBefore = Track.end.transform.position;

		TrackLoadManager.ClearScene(null);
		// A frame lets the cleared elements be removed before the count is checked.
		EngineStandIn.Frame(0.1f);
		Assert.Equal(0, Track.manager.trackElementCount);
		LoadAndWait(() => TrackLoadManager.LoadFromFile("mine", null));

		Assert.Equal("mine", TrackLoadManager.loadedTrackName);
		Assert.Equal(new float[] { 40, 30, 20 }, TrackLoadManager.GetLoadedTrack().medalTimes);
		Assert.Equal(2, Track.manager.trackElementCount);
		TrackElementGeneratedData second = Track.manager.lastElement.trackData as TrackElementGeneratedData;
		Assert.Equal(new float[] { -0.4f, 0.2f, 0, 150 }, new float[] { second.angle, second.slope, second.torque, second.length });
		Assert.True(Track.manager.lastElement.HasAttachment(TrackAttachmentType.Checkpoint));
		// The track end must come back to within 0.01 units of where it was before the write.
		Assert.True(Vector3.Distance(endBefore, Track.end.transform.position) < 0.01f);
		EnvironmentObject rock = Assert.Single(Track.environment.objects);
		Assert.Equal(EnvironmentObjectType.Rock, rock.data.type);
		Assert.True(Vector3.Distance(new Vector3(100, -50, 100), rock.transform.position) < 0.01f);
		// The rock's position and scale must survive the round trip unchanged.
		Assert.Equal(Vector3.one * 2, rock.transform.localScale);
	}

	[Fact]
	public void PracticeTracksLoadInTurnAndTheLastHasNoNext()
	{
		// Walks through every practice track in the order the names are returned.
		string[] names = TrackLoadManager.GetTrackNames();
		Assert.True(names.Length >= 2);
		for (int i = 0; i < names.Length; i++)
		{
			LoadAndWait(() => TrackLoadManager.LoadFromResources(names[i]));
			float[] medals = TrackLoadManager.GetDataFromResources(names[i]).medalTimes;
			// Medal times must be strictly falling from the first medal to the third, and every
			// track must end on a checkpoint.
			Assert.True(medals[0] > medals[1] && medals[1] > medals[2]);
			Assert.True(Track.manager.lastElement.HasAttachment(TrackAttachmentType.Checkpoint));
			// Each track names the next one in the list as its successor, and the last names none.
			Assert.Equal(i + 1 < names.Length ? names[i + 1] : null, TrackLoadManager.GetNextTrackName());
		}

		// A track outside the practice list has no next track either.
		LoadAndWait(() => TrackLoadManager.LoadFromResources("tutorial_fly"));
		Assert.Null(TrackLoadManager.GetNextTrackName());
	}

	[Fact]
	public void CarDrivingThroughTheGateHasTheNextPieceBuiltButNotOneComingBackThroughIt()
	{
		// The menu turns the builder off as it starts.
		for (int i = 0; i < 20 && Track.builder.builderEnabled; i++)
			EngineStandIn.Frame(0.1f);
		// Enabled only after the menu's start-up has turned the builder off; enabling earlier
		// would be undone.
		Track.builder.EnableBuilder(true);
		Track.builder.CreateStart();
		Track.queue.RequestGenerated(0, 0, 0, 150);
		TrackScene.BuildQueued();
		// A player is spawned first, because the vehicle comes from that player's SpawnAvatar.
		Game.playerManager.SpawnPlayerObject();
		Vehicle car = Game.playerManager.players[0].SpawnAvatar(VehicleType.Default, Vector3.zero, Quaternion.identity);
		// One frame lets the spawned vehicle settle before it is switched to car mode.
		EngineStandIn.Frame(0.1f);
		car.SetStatus(VehicleState.Car);
		TrackElement passed = Track.manager.lastElement;

		EngineStandIn.FeedInput("hold UpArrow");
		// Up to 300 frames of 0.05 seconds (15 seconds), stopping as soon as a third element
		// appears.
		for (int i = 0; i < 300 && Track.manager.trackElementCount == 2; i++)
			EngineStandIn.Frame(0.05f);
		Assert.Equal(3, Track.manager.trackElementCount);
		Assert.True(Vector3.Distance(passed.endPoint.position, Track.manager.lastElement.transform.position) < 0.01f);
		// Built as the car reached the gate, three quarters along the piece it passed.
		Assert.InRange(TrackUtils.GetNormalizedPositionOnTrackElement(car.transform.position, passed), 0.7f, 0.75f);

		// Anything still queued is built first, so that only a new request made after this point
		// could raise the count.
		TrackScene.BuildQueued();
		EngineStandIn.Frame(0.5f);
		// Frozen, the car stays at each position it is set to, 8 and then 2 units ahead of the
		// gate, moving back toward it. A frame after each move lets the gate trigger react.
		car.SetStatus(VehicleState.Freeze);
		Transform gate = Track.gate.transform;
		foreach (float back in new float[] { 8, 2 })
		{
			car.transform.position = gate.position + gate.forward * back;
			EngineStandIn.Frame(0.1f);
		}
		// After everything queued is built, the count must still be 3.
		TrackScene.BuildQueued();
		Assert.Equal(3, Track.manager.trackElementCount);
	}

	[Fact]
	public void ShortPieceGetsOneRepeatingAttachmentAndThePillarFollowsTheMiddleSection()
	{
		for (int i = 0; i < 20 && Track.builder.builderEnabled; i++)
			EngineStandIn.Frame(0.1f);
		Track.builder.EnableBuilder(true);
		TrackAttachmentDefinition tunnel = Track.definitions.GetAttachment(TrackAttachmentType.Tunnel);
		// Two repeats with a forced pillar, on pieces of 100 and of 35 units. The 35-unit piece is
		// expected to carry a tunnel as well.
		tunnel.count = 2;
		tunnel.forcePillar = true;
		List<TrackAttachmentType> tunnels = new List<TrackAttachmentType>() { TrackAttachmentType.Tunnel };
		Track.queue.RequestGenerated(0.4f, 0, 0, 100, tunnels);
		Track.queue.RequestGenerated(0.8f, 0, 0, 35, tunnels);
		// The guide lines are also drawn while each piece is built.
		string log = SceneTests.Logged(TrackScene.BuildQueued);

		Assert.DoesNotContain("Exception", log);
		Assert.Equal(2, Track.manager.trackElementCount);
		Assert.True(Track.manager.lastElement.HasAttachment(TrackAttachmentType.Tunnel));
		// The pillar follows the section it stands on, the middle one of an odd count.
		TrackElement piece = Track.manager.firstElement;
		Pillar pillar = piece.GetComponentInChildren<Pillar>();
		// An odd section count gives a single middle section: with 5 sections, 5 / 2 picks index
		// 2.
		Assert.Equal(1, piece.sections.Length % 2);
		Matrix4x4 mid = piece.transform.localToWorldMatrix * piece.sections[piece.sections.Length / 2];
		// The middle section's world rotation turned 90 degrees about its up axis; the pillar's
		// rotation object must face that way to within 0.1 degrees.
		Quaternion along = Quaternion.LookRotation(mid.MultiplyVector(Vector3.forward), mid.MultiplyVector(Vector3.up)) * Quaternion.Euler(0, 90, 0);
		Assert.True(Vector3.Angle(along * Vector3.forward, pillar.rotationObject.forward) < 0.1f);
	}

	[Fact]
	public void LastPieceAGapStartGivesNoBoostDirection()
	{
		Track.builder.CreateStart();
		Track.queue.Request(new List<TrackRequest>() { new PrefabTrackRequest() { type = TrackPrefabType.GapStart } });
		TrackScene.BuildQueued();

		Assert.Equal(TrackPrefabType.GapStart, (Track.manager.lastElement.trackData as TrackElementPrefabData).prefabType);
		// With a GapStart as the last piece, GetTriggerBoostDir(2) must return 0.
		Assert.Equal(0, Track.manager.lastElement.GetTriggerBoostDir(2));
	}

	[Fact]
	public void StyleChangeReachesOnlyRocksAndPiecesStillThere()
	{
		Track.builder.CreateStart();
		TrackScene.BuildQueued();
		// A first rock is made before the scene is cleared, so the style handler it registered
		// belongs to an object that is gone.
		Track.environment.CreateObject(EnvironmentObjectType.Rock, new Vector3(100, -50, 100), Quaternion.identity, Vector3.one);
		EngineStandIn.Frame(0.1f);
		TrackLoadManager.ClearScene(null);
		EngineStandIn.Frame(0.1f);
		EnvironmentObject rock = Track.environment.CreateObject(EnvironmentObjectType.Rock, new Vector3(100, -50, 100), Quaternion.identity, Vector3.one);
		EngineStandIn.Frame(0.1f);

		Game.styleManager.currentStyle.rockColor = Color.red;
		// Assigning setStyle applies the changed colour; the next frame lets it reach the scene.
		Game.styleManager.setStyle = Game.styleManager.currentStyle;
		EngineStandIn.Frame(0.1f);
		Assert.Equal(Color.red, rock.GetComponentInChildren<Renderer>().material.color);
		Delegate handlers = (Delegate)typeof(StyleManager).GetField("OnStyleChange", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.styleManager);
		// Each handler's target is cast to a Unity object, whose truth test fails for a destroyed
		// one, so every registered handler must still belong to a live object.
		Assert.All(handlers.GetInvocationList(), handler => Assert.True((UnityEngine.Object)handler.Target));
	}

	[Fact]
	public void BoostSphereDropsTheLineOfACarDestroyedInside()
	{
		EnvironmentObject boost = Track.environment.CreateObject(EnvironmentObjectType.Boost, new Vector3(0, 500, 0), Quaternion.identity, Vector3.one);
		Game.playerManager.SpawnPlayerObject();
		// The car is placed 20 units ahead of the boost sphere at height 500 and frozen there.
		Vehicle car = Game.playerManager.players[0].SpawnAvatar(VehicleType.Default, new Vector3(0, 500, 20), Quaternion.identity);
		car.SetStatus(VehicleState.Freeze);
		EngineStandIn.Frame(0.1f);
		EngineStandIn.Frame(0.1f);
		// After two frames the sphere holds one child, the line drawn toward the car.
		Assert.Equal(1, boost.transform.childCount);

		UnityEngine.Object.Destroy(car.gameObject);
		// Two frames after the car is destroyed, the line must be gone without any exception
		// printed.
		string log = SceneTests.Logged(() => { EngineStandIn.Frame(0.1f); EngineStandIn.Frame(0.1f); });
		Assert.DoesNotContain("Exception", log);
		Assert.Equal(0, boost.transform.childCount);
	}

	[Fact]
	public void ButtonWaitsWhileButtonCreationIsOff()
	{
		Game.gameModeManager.SetGameMode(GameModeType.Free);
		// Button creation is turned off before the piece with a centre button is built.
		Track.manager.SetButtonCreationActive(false);
		Track.builder.CreateStart();
		Track.queue.RequestGenerated(0, 0, 0, 100, new List<TrackAttachmentType>() { TrackAttachmentType.ButtonCenter });
		TrackScene.BuildQueued();
		for (int i = 0; i < 10; i++)
			EngineStandIn.Frame(0.1f);

		TrackButton button = UnityEngine.Object.FindObjectOfType<TrackButton>();
		// After ten frames the button's icon is still at zero scale.
		Assert.Equal(Vector3.zero, button.iconTarget.GetChild(0).localScale);
	}

	[Fact]
	public void PreviewPieceIsRebuiltWhenEnabledAgain()
	{
		GameObject piece = UnityEngine.Object.Instantiate(Track.manager.trackElementPrefab) as GameObject;
		Transform source = new GameObject("Source").transform;
		for (int i = 0; i < 3; i++)
			SceneBuilder.Child<Transform>(source.gameObject, "Section" + i).localPosition = new Vector3(0, 0, i * 10);
		TrackElementEditorPreview preview = piece.AddComponent<TrackElementEditorPreview>();
		preview.source = source;
		EngineStandIn.Frame(0.1f);
		Transform shapes = piece.transform.Find("TempContainer");
		// One frame builds a single shape into the piece's TempContainer.
		Assert.Equal(1, shapes.childCount);

		// Disabling and enabling again must rebuild the shape in place, leaving one child and not
		// two, and that child's collider must hold a mesh.
		preview.enabled = false;
		EngineStandIn.Frame(0.1f);
		preview.enabled = true;
		EngineStandIn.Frame(0.1f);
		Assert.Equal(1, shapes.childCount);
		Assert.True(shapes.GetChild(0).GetComponent<MeshCollider>().sharedMesh);
	}
}
