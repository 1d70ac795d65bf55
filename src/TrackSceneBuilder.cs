/*
 * Builds the whole Track hierarchy in code, with no scene or prefab assets. Build creates a root
 * prefab with a Track component, then adds each part as a child through SceneBuilder.Child and
 * fills its fields with generated prefabs, the shared SceneBuilder.material and SceneBuilder.clip.
 * Definitions stores its child in the static definitions field, and Shape, Prefab, Attachment and
 * Trigger all parent their entries under that object, so they must only run after Definitions has
 * set it. Rock and Boost go through Environment in the same way, so every environment prefab gets
 * the same network and object components.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The Track root: the manager first (the start cap reads its elements in Awake) with its element,
/// spawn point and pillar prefabs, end, start cap, queue, checker, gate, builder, editor, the
/// definitions (plain road shapes, gap and shape-changer prefabs, attachments, buttons), the
/// generator and the environment with rocks and boosts.
/// </summary>
public static class TrackSceneBuilder
{
	/// <summary>
	/// Parent for all definition entries; each Build call replaces it when Definitions runs.
	/// </summary>
	static GameObject definitions;

	/// <summary>
	/// Each call makes a new hierarchy and returns its root.
	/// </summary>
	public static GameObject Build()
	{
		GameObject track = EngineStandIn.MakePrefab("Track");
		track.AddComponent<Track>();
		Manager(track);

		TrackEnd end = SceneBuilder.Child<TrackEnd>(track, "End");
		end.endShapeFilter = end.gameObject.AddComponent<MeshFilter>();
		end.endShapeCollider = end.gameObject.AddComponent<MeshCollider>();
		end.particles = end.gameObject.AddComponent<ParticleSystem>();
		end.gameObject.AddComponent<TrackEndLines>().lineMaterial = SceneBuilder.material;
		TrackCapStart startCap = SceneBuilder.Child<TrackCapStart>(track, "StartCap");
		startCap.endShapeFilter = startCap.gameObject.AddComponent<MeshFilter>();
		startCap.endShapeCollider = startCap.gameObject.AddComponent<MeshCollider>();
		SceneBuilder.Child<TrackQueue>(track, "Queue");

		TrackChecker checker = SceneBuilder.Child<TrackChecker>(track, "Checker");
		checker.boxCheckObj = SceneBuilder.Child<BoxCollider>(checker.gameObject, "BoxCheck").gameObject;
		checker.boxCheckObj.AddComponent<Rigidbody>().isKinematic = true;
		// Each layer index becomes one bit, and << binds tighter than |, so the two bits are
		// combined; if TrackAvoidanceHelper were layer 8, the mask would be 1 | 256 = 257, since
		// Default is layer 0.
		checker.collisionLayers = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("TrackAvoidanceHelper");

		Gate(track);
		SceneBuilder.Child<TrackBuilder>(track, "Builder").gameObject.AddComponent<uLink.NetworkView>();
		SceneBuilder.Child<SceneEditor>(track, "Editor");
		Definitions(track);

		TrackGenerator generator = SceneBuilder.Child<TrackGenerator>(track, "Generator");
		generator.gameTrackPrefab = EngineStandIn.MakePrefab("GameTrack");
		TrackGenerateSettings settings = generator.gameTrackPrefab.AddComponent<TrackGenerateSettings>();
		// All three random shapes are defined as plain road shapes in Definitions.
		settings.randomShapes = new TrackShapeType[] { TrackShapeType.Medium, TrackShapeType.MediumWall, TrackShapeType.MediumWallWithAttachments };

		TrackEnvironment environment = SceneBuilder.Child<TrackEnvironment>(track, "Environment");
		Rock(environment.gameObject);
		Boost(environment.gameObject);
		return track;
	}

	/// <summary>
	/// The gate: the plane that builds when passed, the one that blocks just beyond it (a car
	/// coming back through the gate is in both), its frame, and the lane colours indexed by curve
	/// direction.
	/// </summary>
	static void Gate(GameObject track)
	{
		TrackGate gate = SceneBuilder.Child<TrackGate>(track, "Gate");
		gate.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		gate.triggerPlane = Plane(gate.gameObject, "TriggerPlane");
		gate.blockTriggerPlane = Plane(gate.gameObject, "BlockTriggerPlane");
		// Both planes are 1 deep in z, so the trigger plane covers z -0.5 to 0.5 and the block
		// plane covers 4.5 to 5.5; there is a gap between them.
		gate.blockTriggerPlane.transform.localPosition = new Vector3(0, 0, 5);
		gate.frame = SceneBuilder.Child<MeshRenderer>(gate.gameObject, "Frame").gameObject;
		gate.frame.renderer.sharedMaterial = SceneBuilder.material;
		gate.cameraSettings = SceneBuilder.Child<CameraSettings>(gate.gameObject, "Camera");
		gate.cameraSettings.cameraLookAt = gate.transform;
		gate.cameraSettings.cameraPosition = SceneBuilder.Child<Transform>(gate.cameraSettings.gameObject, "Position");
		gate.cameraSettings.cameraPosition.localPosition = new Vector3(0, 40, -80);
		gate.triggerSound = SceneBuilder.clip;
		// Three entries, in the index order of the curve directions the gate looks up.
		gate.colors = new List<Color>() { Color.white, Color.blue, Color.red };
		gate.defaultColor = Color.white;
		gate.warningColor = Color.red;
	}

	static VehicleTrigger Plane(GameObject parent, string name)
	{
		BoxCollider box = SceneBuilder.Child<BoxCollider>(parent, name);
		box.isTrigger = true;
		// 30 wide and high, matching the road: Shape gives every road a half width (borderDist) of
		// 15.
		box.size = new Vector3(30, 30, 1);
		box.gameObject.AddComponent<MeshRenderer>().sharedMaterial = SceneBuilder.material;
		return box.gameObject.AddComponent<VehicleTrigger>();
	}

	static void Manager(GameObject track)
	{
		TrackManager manager = SceneBuilder.Child<TrackManager>(track, "Manager");
		manager.heightTarget = manager.transform;
		// Chained assignment: the preview and cap materials are the same material.
		manager.previewMaterial = manager.capMaterial = SceneBuilder.material;

		manager.trackElementPrefab = EngineStandIn.MakePrefab("TrackElement");
		TrackElement element = manager.trackElementPrefab.AddComponent<TrackElement>();
		manager.trackElementPrefab.AddComponent<LODGroup>();
		// One array is assigned to both fields, so they share it: changing an entry through one
		// field also changes it for the other.
		element.boostSounds = element.trackNormalBuilt = new AudioClip[] { SceneBuilder.clip };
		element.trackShapeChange = SceneBuilder.clip;
		element.BoostBandPrefab = EngineStandIn.MakePrefab("BoostBand");
		element.BoostBandPrefab.AddComponent<BoxCollider>().isTrigger = true;
		element.BoostBandPrefab.AddComponent<SnakeStartCapBoost>();

		manager.spawnPointsPrefab = EngineStandIn.MakePrefab("SpawnPoints");
		// One spawn point for each of four players.
		Transform[] points = new Transform[4];
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = SceneBuilder.Child<Transform>(manager.spawnPointsPrefab, "SpawnPoint" + i);
			// A 2 by 2 grid: i % 2 picks the column and i / 2 the row; i = 0 gives (-5, 2, 10), 1
			// gives (5, 2, 10), 2 gives (-5, 2, 25) and 3 gives (5, 2, 25).
			points[i].localPosition = new Vector3((i % 2) * 10 - 5, 2, (i / 2) * 15 + 10);
		}
		manager.spawnPointsPrefab.AddComponent<TrackSpawn>().spawnPoints = points;

		manager.pillarPrefab = EngineStandIn.MakePrefab("Pillar");
		manager.pillarPrefab.AddComponent<Pillar>().rotationObject = SceneBuilder.Child<Transform>(manager.pillarPrefab, "Rotation");
	}

	/// <summary>
	/// Plain road shapes as the track files were written with: 15 either side of the centre line,
	/// bends from 5, sharp bends from 10. Buttons activate as they spawn, so only the shape named
	/// for its attachments carries them.
	/// </summary>
	static void Definitions(GameObject track)
	{
		// Must come before the Shape, Prefab, Attachment and Trigger calls below, which parent
		// their entries to it.
		definitions = SceneBuilder.Child<TrackDefinitions>(track, "Definitions").gameObject;
		Shape(TrackShapeType.Medium, true);
		Shape(TrackShapeType.MediumWall, true);
		Shape(TrackShapeType.MediumWallWithAttachments, true).attachments.Add(TrackAttachmentType.ButtonCenter);
		// Not a collider, so the gap road gets no pillars, and its sub-shape only keeps new pieces
		// away.
		Shape(TrackShapeType.Gap, false);
		Shape(TrackShapeType.NarrowWall, true);
		// An Undefined start or end shape means RequestObstacle neither queues a shape change
		// before the piece nor sets the request shape after it.
		Prefab(TrackPrefabType.GapStart, TrackShapeType.Undefined, TrackShapeType.Gap);
		Prefab(TrackPrefabType.GapEnd, TrackShapeType.Undefined, TrackShapeType.Undefined);
		// Each non-Medium shape has one piece from Medium and one back to it; no piece here goes
		// directly between two non-Medium shapes.
		Prefab(TrackPrefabType.DefaultToWall, TrackShapeType.Medium, TrackShapeType.MediumWall);
		Prefab(TrackPrefabType.WallToDefault, TrackShapeType.MediumWall, TrackShapeType.Medium);
		Prefab(TrackPrefabType.DefaultToWallWithAttachments, TrackShapeType.Medium, TrackShapeType.MediumWallWithAttachments);
		Prefab(TrackPrefabType.WallWithAttachmentsToDefault, TrackShapeType.MediumWallWithAttachments, TrackShapeType.Medium);
		Prefab(TrackPrefabType.DefaultToNarrow, TrackShapeType.Medium, TrackShapeType.NarrowWall);
		Prefab(TrackPrefabType.NarrowToDefault, TrackShapeType.NarrowWall, TrackShapeType.Medium);

		Attachment(TrackAttachmentType.StartCap, TrackAttachmentPosition.Start);
		Attachment(TrackAttachmentType.StartLights, TrackAttachmentPosition.Start);
		Attachment(TrackAttachmentType.EndCap, TrackAttachmentPosition.End);
		// Attachment returns the prefab, so the trigger is its child. The parent lookup below puts
		// CheckpointElement on the attachment prefab, pointing at the trigger's VehicleTrigger.
		// The 30 by 30 area spans the whole road.
		BoxCollider checkpoint = SceneBuilder.Child<BoxCollider>(Attachment(TrackAttachmentType.Checkpoint, TrackAttachmentPosition.End), "Trigger");
		checkpoint.isTrigger = true;
		checkpoint.size = new Vector3(30, 30, 2);
		checkpoint.transform.parent.gameObject.AddComponent<CheckpointElement>().trigger = checkpoint.gameObject.AddComponent<VehicleTrigger>();
		// The spawner on the centre button attachment creates the button prefab that Button
		// builds.
		Attachment(TrackAttachmentType.ButtonCenter, TrackAttachmentPosition.Center).AddComponent<TrackButtonSpawner>().prefab = Button();
		foreach (TrackAttachmentType wall in new TrackAttachmentType[] { TrackAttachmentType.ObstacleLeft, TrackAttachmentType.ObstacleCenter, TrackAttachmentType.ObstacleRight })
		{
			GameObject prefab = Attachment(wall, TrackAttachmentPosition.Center);
			// 15 wide, which is half of the 30 wide road.
			prefab.AddComponent<BoxCollider>().size = new Vector3(15, 5, 2);
			prefab.AddComponent<TrackAttachmentWall>().clip = SceneBuilder.clip;
		}
		// Blank placeholders for the attachments the editor offers besides those above.
		foreach (TrackAttachmentType plain in new TrackAttachmentType[] { TrackAttachmentType.Reverb, TrackAttachmentType.Tunnel, TrackAttachmentType.Tunnel2, TrackAttachmentType.ObstacleVent, TrackAttachmentType.Info, TrackAttachmentType.TrackEnergy, TrackAttachmentType.Spine, TrackAttachmentType.JumpSnake })
			Attachment(plain, TrackAttachmentPosition.Center);

		Trigger(TrackButtonType.Up, TrackAttachmentType.None, TrackAttachmentType.None);
		Trigger(TrackButtonType.Down, TrackAttachmentType.None, TrackAttachmentType.None);
		// RequestObstacle picks ObstacleLeft for a left button, ObstacleRight for a right one, and
		// otherwise the centre attachment set below.
		TrackButtonDefinition walls = Trigger(TrackButtonType.ObstacleWall, TrackAttachmentType.ObstacleLeft, TrackAttachmentType.ObstacleRight);
		walls.spawnAttachment = TrackAttachmentType.ObstacleCenter;
	}

	static TrackShapeDefinition Shape(TrackShapeType type, bool isCollider)
	{
		// The child is named after the enum value, so each shape type appears once when it is
		// called once per type.
		TrackShapeDefinition shape = SceneBuilder.Child<TrackShapeDefinition>(definitions, type.ToString());
		shape.type = type;
		// With these values, PosToCurveDir turns an offset of 7.5 into 1 + (7.5 - 5) / (10 - 5) =
		// 1.5, a bend halfway to a sharp bend.
		shape.normalCurveDist = 5;
		shape.sharpCurveDist = 10;
		shape.borderDist = 15;
		// Only collider shapes stand on pillars, so Gap has none.
		shape.usePillars = isCollider;
		// A single road sub-shape whose half width equals borderDist, so the road's edge is
		// exactly the track's border.
		shape.subShapes = new TrackSubShapeDefinition[] { TrackSubShapeDefinition.CreateRoad(shape.borderDist, SceneBuilder.material, isCollider) };
		return shape;
	}

	/// <summary>
	/// A short straight prefab piece, extruded in the shape it starts with.
	/// </summary>
	static void Prefab(TrackPrefabType type, TrackShapeType startShape, TrackShapeType endShape)
	{
		TrackPrefabDefinition prefab = SceneBuilder.Child<TrackPrefabDefinition>(definitions, type.ToString());
		prefab.type = type;
		prefab.startShape = startShape;
		prefab.endShape = endShape;
		prefab.attachments = new List<TrackAttachmentType>();
		// Named from the enum name, for example "GapStartSections".
		prefab.sectionsPrefab = EngineStandIn.MakePrefab(type + "Sections");
		// Five sections, 5 apart at z 0 to 20, so CalculateSectionLength gives 4 × 5 = 20 for the
		// piece.
		for (int i = 0; i < 5; i++)
			SceneBuilder.Child<Transform>(prefab.sectionsPrefab, "Section" + i).localPosition = new Vector3(0, 0, i * 5);
		prefab.sectionsPrefab.AddComponent<TrackElementSections>();
	}

	static GameObject Attachment(TrackAttachmentType type, TrackAttachmentPosition position)
	{
		TrackAttachmentDefinition attachment = SceneBuilder.Child<TrackAttachmentDefinition>(definitions, type.ToString());
		attachment.type = type;
		attachment.position = position;
		attachment.prefab = EngineStandIn.MakePrefab(type.ToString());
		// Every attachment prefab gets a TrackAttachment. The prefab is returned so callers can
		// add their own components and children.
		attachment.prefab.AddComponent<TrackAttachment>();
		return attachment.prefab;
	}

	static TrackButtonDefinition Trigger(TrackButtonType type, TrackAttachmentType left, TrackAttachmentType right)
	{
		TrackButtonDefinition trigger = SceneBuilder.Child<TrackButtonDefinition>(definitions, type.ToString());
		trigger.type = type;
		// Every button definition built here gets the same probability of 1.
		trigger.probability = 1;
		trigger.spawnAttachmentLeft = left;
		trigger.spawnAttachmentRight = right;
		trigger.iconPrefab = EngineStandIn.MakePrefab(type + "Icon");
		trigger.iconPrefab.AddComponent<MeshRenderer>().sharedMaterial = SceneBuilder.material;
		return trigger;
	}

	/// <summary>
	/// The button on the track: a trigger, the knob and seams the code moves and colours, and an
	/// arrow prefab.
	/// </summary>
	static GameObject Button()
	{
		GameObject prefab = EngineStandIn.MakePrefab("TrackButton");
		prefab.AddComponent<uLink.NetworkView>();
		TrackButton button = prefab.AddComponent<TrackButton>();
		button.triggerCollider = prefab.AddComponent<BoxCollider>();
		button.triggerCollider.isTrigger = true;
		button.triggerCollider.size = new Vector3(10, 4, 10);
		button.triggerSound = SceneBuilder.clip;
		button.pivot = SceneBuilder.Child<Transform>(prefab, "Pivot");
		button.iconTarget = SceneBuilder.Child<Transform>(prefab, "Icon");
		// Each name must match a public instance field of TrackButton exactly: GetField returns
		// null for any other name, and SetValue would then fail. Each field receives the
		// renderer's own object under the pivot.
		foreach (string part in new string[] { "schalterAnfang", "schalterEnde", "schalterMitte", "knopfMitte", "knopfAnfang", "knopfEnde", "nahtAnfang", "nahtEnde" })
		{
			MeshRenderer renderer = SceneBuilder.Child<MeshRenderer>(button.pivot.gameObject, part);
			renderer.sharedMaterial = SceneBuilder.material;
			typeof(TrackButton).GetField(part).SetValue(button, renderer.gameObject);
		}
		button.ArrowPrefab = EngineStandIn.MakePrefab("TrackButtonArrow");
		SceneBuilder.Child<MeshRenderer>(button.ArrowPrefab, "ArrowModel").sharedMaterial = SceneBuilder.material;
		return prefab;
	}

	static void Rock(GameObject environment)
	{
		EnvironmentObjectDefinition rock = Environment(environment, EnvironmentObjectType.Rock, EnvironmentPositionType.Random);
		// The "Rock" tag must be defined among the project's tags for this assignment to work.
		rock.prefab.tag = "Rock";
		rock.prefab.AddComponent<Rock>();
		// The collider is on the model, under the rock: the editor removes the rock the pointer hits through its parent.
		MeshRenderer model = SceneBuilder.Child<MeshRenderer>(rock.prefab, "Model");
		model.sharedMaterial = SceneBuilder.material;
		// The sphere collider is on the model child; the comment above gives the reason.
		model.gameObject.AddComponent<SphereCollider>().radius = 20;
		// Each axis may be rotated at random anywhere in a full 360 degrees.
		rock.randomXRotation = rock.randomYRotation = rock.randomZRotation = 360;
		rock.maxScale = 3;
	}

	static void Boost(GameObject environment)
	{
		EnvironmentObjectDefinition boost = Environment(environment, EnvironmentObjectType.Boost, EnvironmentPositionType.Checkpoint);
		// Five boosts, placed by checkpoint rather than at random as rocks are.
		boost.count = 5;
		SphereCollider sphere = boost.prefab.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		// A trigger, not a solid collider, reaching 50 from the boost's centre.
		sphere.radius = 50;
		boost.prefab.AddComponent<AudioSource>();
		SphereBoost sphereBoost = boost.prefab.AddComponent<SphereBoost>();
		// Only the Default layer, which is layer 0, so the mask is 1.
		sphereBoost.raycastLayers = 1 << LayerMask.NameToLayer("Default");
		sphereBoost.linePrefab = EngineStandIn.MakePrefab("BoostLine");
		sphereBoost.linePrefab.AddComponent<LineRenderer>().sharedMaterial = SceneBuilder.material;
	}

	static EnvironmentObjectDefinition Environment(GameObject environment, EnvironmentObjectType type, EnvironmentPositionType positionType)
	{
		EnvironmentObjectDefinition definition = SceneBuilder.Child<EnvironmentObjectDefinition>(environment, type.ToString());
		definition.type = type;
		definition.positionType = positionType;
		// Named after the enum with "Object" appended. Every environment prefab also gets a
		// NetworkView and an EnvironmentObject, whatever its type.
		definition.prefab = EngineStandIn.MakePrefab(type + "Object");
		definition.prefab.AddComponent<uLink.NetworkView>();
		definition.prefab.AddComponent<EnvironmentObject>();
		return definition;
	}
}
