using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The few scene objects the track tests need, built in code as prefab-made roots and then added
/// to the scene: the Track root with its children, the definitions of plain Medium, MediumWall and Gap
/// shapes, the gap and shape-changer prefabs, attachments, the rock, and the style that track elements read.
/// </summary>
static class TrackScene
{
	public static Material material;

	public static void Build()
	{
		EngineStandIn.Reset();
		material = new Material(Shader.Find("Custom/Track"));
		RenderSettings.skybox = new Material(Shader.Find("Skybox"));

		GameObject style = EngineStandIn.MakePrefab("Style");
		Child<Style>(style, "Default");
		style.AddComponent<StyleManager>().setStyle = style.GetComponentInChildren<Style>();

		GameObject root = EngineStandIn.MakePrefab("Track");
		root.AddComponent<Track>();

		TrackEnd end = Child<TrackEnd>(root, "End");
		end.endShapeFilter = end.gameObject.AddComponent<MeshFilter>();
		end.endShapeCollider = end.gameObject.AddComponent<MeshCollider>();
		end.particles = end.gameObject.AddComponent<ParticleSystem>();

		Child<TrackQueue>(root, "Queue");

		TrackChecker checker = Child<TrackChecker>(root, "Checker");
		checker.boxCheckObj = Child<BoxCollider>(checker.gameObject, "BoxCheck").gameObject;
		checker.boxCheckObj.AddComponent<Rigidbody>().isKinematic = true;
		checker.collisionLayers = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("TrackAvoidanceHelper");

		TrackGate gate = Child<TrackGate>(root, "Gate");
		gate.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		gate.triggerPlane = Child<VehicleTrigger>(gate.gameObject, "TriggerPlane");
		gate.blockTriggerPlane = Child<VehicleTrigger>(gate.gameObject, "BlockTriggerPlane");
		gate.triggerPlane.gameObject.AddComponent<MeshRenderer>();
		gate.blockTriggerPlane.gameObject.AddComponent<MeshRenderer>();
		gate.frame = Child<MeshRenderer>(gate.gameObject, "Frame").gameObject;
		foreach (Renderer renderer in gate.GetComponentsInChildren<Renderer>())
			renderer.sharedMaterial = material;
		gate.colors = new List<Color>() { Color.white, Color.blue, Color.red };

		TrackManager manager = Child<TrackManager>(root, "Manager");
		manager.heightTarget = manager.transform;
		manager.trackElementPrefab = EngineStandIn.MakePrefab("TrackElement");
		TrackElement element = manager.trackElementPrefab.AddComponent<TrackElement>();
		element.trackNormalBuilt = new AudioClip[] { AudioClip.Create("built", 1, 1, 44100, false, false) };
		element.trackShapeChange = element.trackNormalBuilt[0];
		manager.trackElementPrefab.AddComponent<LODGroup>();
		manager.spawnPointsPrefab = EngineStandIn.MakePrefab("SpawnPoints");
		manager.spawnPointsPrefab.AddComponent<TrackSpawn>().spawnPoints = new Transform[] { Child<Transform>(manager.spawnPointsPrefab, "0") };
		manager.pillarPrefab = EngineStandIn.MakePrefab("Pillar");
		manager.previewMaterial = manager.capMaterial = material;

		Child<TrackBuilder>(root, "Builder");

		GameObject definitions = Child<TrackDefinitions>(root, "Definitions").gameObject;
		Shape(definitions, TrackShapeType.Medium, true);
		Shape(definitions, TrackShapeType.MediumWall, true);
		Shape(definitions, TrackShapeType.Gap, false);
		Prefab(definitions, TrackPrefabType.GapStart, TrackShapeType.Undefined, TrackShapeType.Gap);
		Prefab(definitions, TrackPrefabType.GapEnd, TrackShapeType.Undefined, TrackShapeType.Undefined);
		Prefab(definitions, TrackPrefabType.DefaultToWall, TrackShapeType.Medium, TrackShapeType.MediumWall);
		Attachment(definitions, TrackAttachmentType.StartCap, TrackAttachmentPosition.Start);
		Attachment(definitions, TrackAttachmentType.StartLights, TrackAttachmentPosition.Start);
		Attachment(definitions, TrackAttachmentType.Checkpoint, TrackAttachmentPosition.End);
		Attachment(definitions, TrackAttachmentType.EndCap, TrackAttachmentPosition.End);

		TrackEnvironment environment = Child<TrackEnvironment>(root, "Environment");
		EnvironmentObjectDefinition rock = Child<EnvironmentObjectDefinition>(environment.gameObject, "Rock");
		rock.type = EnvironmentObjectType.Rock;
		rock.prefab = EngineStandIn.MakePrefab("Rock");
		rock.prefab.AddComponent<SphereCollider>().radius = 20;
		rock.prefab.AddComponent<EnvironmentObject>();

		EngineStandIn.AddToScene(style, root);
		Game.styleManager = style.GetComponent<StyleManager>();
		EngineStandIn.Frame(0.1f);
		// The gate looks for no leader without players; the queue builds either way.
		Track.builder.EnableBuilder(false);
	}

	/// <summary>
	/// Runs frames until the queue and the builder are done.
	/// </summary>
	public static void BuildQueued()
	{
		for (int i = 0; i < 500 && (Track.queue.requestQueue.Count > 0 || Track.builder.isBuilding); i++)
			EngineStandIn.Frame(0.1f);
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.GetComponent<T>() ?? child.AddComponent<T>();
	}

	static void Shape(GameObject definitions, TrackShapeType type, bool isCollider)
	{
		TrackShapeDefinition shape = Child<TrackShapeDefinition>(definitions, type.ToString());
		shape.type = type;
		shape.normalCurveDist = 5;
		shape.sharpCurveDist = 10;
		shape.borderDist = 15;
		shape.usePillars = isCollider;
		shape.subShapes = new TrackSubShapeDefinition[] { TrackSubShapeDefinition.CreateRoad(shape.borderDist, material, isCollider) };
	}

	/// <summary>
	/// A short straight prefab piece, extruded in the shape it starts with.
	/// </summary>
	static void Prefab(GameObject definitions, TrackPrefabType type, TrackShapeType startShape, TrackShapeType endShape)
	{
		TrackPrefabDefinition prefab = Child<TrackPrefabDefinition>(definitions, type.ToString());
		prefab.type = type;
		prefab.startShape = startShape;
		prefab.endShape = endShape;
		prefab.attachments = new List<TrackAttachmentType>();
		prefab.sectionsPrefab = EngineStandIn.MakePrefab(type + "Sections");
		for (int i = 0; i < 5; i++)
			Child<Transform>(prefab.sectionsPrefab, "Section" + i).localPosition = new Vector3(0, 0, i * 5);
		prefab.sectionsPrefab.AddComponent<TrackElementSections>();
	}

	static void Attachment(GameObject definitions, TrackAttachmentType type, TrackAttachmentPosition position)
	{
		TrackAttachmentDefinition attachment = Child<TrackAttachmentDefinition>(definitions, type.ToString());
		attachment.type = type;
		attachment.position = position;
		attachment.prefab = EngineStandIn.MakePrefab(type.ToString());
	}
}
