/*
 * Builds the meshes, colliders, end marker, caps, pillar and attachments of one track element from
 * a chain of section matrices. CreateModel sends generated pieces, and prefab pieces that have a
 * sectionsPrefab, to Generate. Generate gets the sections, extrudes each sub-shape of the start
 * shape along them through GenerateObjects and ExtrudeShape, then places the end point and pillar.
 * Other prefab pieces are instantiated whole by InstantiatePrefab. Sections are local to the
 * element, with the first one identity, and are placed by multiplying them by the container's or
 * the element's transform. Attachments are added afterwards through AddDefaultAttachments or
 * AddAttachments, once sections exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackModelGenerator : uLink.MonoBehaviour
{
	/// <summary>
	/// Scales the hi-res division count with length at 21 sections per 100 units; see
	/// GetHiResDivisionCount.
	/// </summary>
	private static int hiResDivisionsMultiplier = 21;
	/// <summary>
	/// Fixed number of low-res sections, and also the lower bound for the hi-res count, so a hi-res
	/// chain always has enough entries for the low-res sampling in Generate.
	/// </summary>
	private static int lowResDivisionCount = 4;

	/// <summary>
	/// Fills every out value from whichever builder applies; data that is neither generated nor
	/// prefab throws before anything is created.
	/// </summary>
	public static void CreateModel(GameObject containerObj, TrackElementData trackData, out GameObject hiResObj, out GameObject lowResObj, out GameObject colliderObj, out Transform endPoint, out Matrix4x4[] sections)
	{
		if (trackData as TrackElementGeneratedData)
			Generate(containerObj, trackData, out hiResObj, out lowResObj, out colliderObj, out endPoint, out sections);
		else if (trackData as TrackElementPrefabData)
		{
			// A prefab with a separate sections prefab is extruded along its stored sections like
			// a generated piece, instead of being instantiated.
			if (Track.definitions.GetPrefab((trackData as TrackElementPrefabData).prefabType).sectionsPrefab)
				Generate(containerObj, trackData, out hiResObj, out lowResObj, out colliderObj, out endPoint, out sections);
			else
				InstantiatePrefab(containerObj, trackData as TrackElementPrefabData, out hiResObj, out lowResObj, out colliderObj, out endPoint, out sections);
		}
		else
			throw new UnityException("Invalid TrackElementData: " + trackData);
	}

	/// <summary>
	/// Builds a stand-alone preview of a generated piece that holds only its collider sub-shapes.
	/// Each one gets one hi-res mesh, shared by a renderer with the preview material and by a
	/// MeshCollider. The returned root is not parented to anything.
	/// </summary>
	public static GameObject CreateTemporary(TrackElementGeneratedData trackData, out Matrix4x4[] sections)
	{
		GameObject tempCollider = new GameObject("TemporaryTrackCollider");
		tempCollider.transform.position = trackData.position;
		tempCollider.transform.rotation = trackData.rotation;

		int hiResDivisionCount = GetHiResDivisionCount(trackData);
		sections = GetSections(trackData, hiResDivisionCount);

		// Non-collider sub-shapes are skipped, so a shape without any collider sub-shapes yields
		// an empty root.
		foreach (TrackSubShapeDefinition shapeData in Track.definitions.GetShape(trackData.startShape).subShapes)
		{
			if (!shapeData.isCollider)
				continue;

			Mesh hiResExtruded = new Mesh();
			hiResExtruded.hideFlags = HideFlags.DontSave;
			hiResExtruded.name = "GENERATED - hiResMesh";
			ExtrudeShape(shapeData, sections, hiResExtruded);

			GameObject hiResObj = new GameObject("HiResSubShapeObj", typeof(MeshFilter), typeof(MeshRenderer));
			hiResObj.transform.parent = tempCollider.transform;
			hiResObj.transform.position = trackData.position;
			hiResObj.transform.rotation = trackData.rotation;
			hiResObj.GetComponent<MeshFilter>().sharedMesh = hiResExtruded;
			hiResObj.GetComponent<MeshRenderer>().sharedMaterial = Track.manager.previewMaterial;

			GameObject colliderObj = new GameObject("ColliderSubShapeObj", typeof(MeshCollider));
			colliderObj.transform.parent = tempCollider.transform;
			colliderObj.transform.position = trackData.position;
			colliderObj.transform.rotation = trackData.rotation;
			colliderObj.GetComponent<MeshCollider>().sharedMesh = hiResExtruded;
			// The Ignore Raycast layer is skipped by default raycasts, so this preview collider
			// does not block them.
			colliderObj.layer = LayerMask.NameToLayer("Ignore Raycast");
		}
		return tempCollider;
	}

	public static int GetHiResDivisionCount(TrackElementGeneratedData trackData)
	{
        return GetHiResDivisionCount(trackData.length);
	}

    /// <summary>
    /// Example: length 100 gives floor(21 * 100 / 100) = 21 and length 50 gives 10. Length 10 gives
    /// floor(2.1) = 2, which is raised to the minimum of 4.
    /// </summary>
    public static int GetHiResDivisionCount(float length)
    {
        return Mathf.Max(TrackModelGenerator.lowResDivisionCount, Mathf.FloorToInt(TrackModelGenerator.hiResDivisionsMultiplier * length / 100.0f));
    }

	/// <summary>
	/// Returns the container it was given; CreateModel does not use the result.
	/// </summary>
	private static GameObject Generate(GameObject containerObj, TrackElementData trackData, out GameObject hiResObj, out GameObject lowResObj, out GameObject colliderObj, out Transform endPoint, out Matrix4x4[] sections)
	{
		Matrix4x4[] hiResSections = null;
		Matrix4x4[] lowResSections = null;

		if (trackData as TrackElementGeneratedData)
		{
			TrackElementGeneratedData generatedData = trackData as TrackElementGeneratedData;
			int hiResDivisionCount = GetHiResDivisionCount(generatedData);

			hiResSections = GetSections(generatedData, hiResDivisionCount);
			lowResSections = new Matrix4x4[lowResDivisionCount];

			for (int i = 0; i < lowResDivisionCount; i++)
			{
				// Picks evenly spaced hi-res entries, including both ends: with 21 hi-res
				// sections, i = 0..3 gives indices 0, floor(6.67) = 6, floor(13.33) = 13 and 20.
				int index = Mathf.FloorToInt((float)i / (lowResDivisionCount - 1) * (hiResDivisionCount - 1));
				lowResSections[i] = hiResSections[index];
			}
		}
		else
		{
			TrackElementPrefabData prefabData = trackData as TrackElementPrefabData;
			TrackPrefabDefinition prefabDefinition = Track.definitions.GetPrefab(prefabData.prefabType);
			hiResSections = prefabDefinition.LoadSections();

			// Prefab sections serve both levels of detail, so the hi-res and low-res meshes are
			// extruded along the same array.
			lowResSections = hiResSections;

			// Caps use the collider sub-shapes of the start and end shapes, placed at the first
			// and last section. They are created before the colliders are gathered below, so for
			// prefab data they also receive that physic material.
			if (prefabDefinition.createStartCap)
				CreateCap(containerObj, trackData.startShape, hiResSections[0], true);

			if (prefabDefinition.createEndCap)
				CreateCap(containerObj, trackData.endShape, hiResSections[hiResSections.Length -1], false);
		}

		sections = hiResSections;

		GenerateObjects(trackData.startShape, hiResSections, lowResSections, containerObj, out hiResObj, out lowResObj, out colliderObj);

		CreateTriggerAndEndPoint(hiResSections, containerObj, out endPoint);

		// For prefab data, every MeshCollider under the container gets the definition's physic
		// material, or the manager's default when the definition has none. This includes caps and
		// trigger colliders, and it replaces the per-sub-shape material set in GenerateObjects.
		if (trackData as TrackElementPrefabData)
		{
			TrackPrefabDefinition prefabDefinition = Track.definitions.GetPrefab((trackData as TrackElementPrefabData).prefabType);
			PhysicMaterial physicalMaterial = Track.manager.physicalTrackMaterial;
			if (prefabDefinition.physicMaterial)
				physicalMaterial = prefabDefinition.physicMaterial;

			MeshCollider[] allColliders = containerObj.GetComponentsInChildren<MeshCollider>();
			foreach (MeshCollider collider in allColliders)
			{
				collider.sharedMaterial = physicalMaterial;
			}
		}

		if (trackData.hasPillar)
			AddPillar(containerObj, trackData, hiResSections);
		
		return containerObj;
	}

	/// <summary>
	/// Creates three parents at the container's pose (hi-res, low-res and collider) and under each
	/// one child per sub-shape of the given shape. The collider child reuses the hi-res mesh, so
	/// collision follows the finer chain.
	/// </summary>
	private static void GenerateObjects(TrackShapeType shapeType, Matrix4x4[] hiResSections, Matrix4x4[] lowResSections, GameObject containerObj, out GameObject hiResObj, out GameObject lowResObj, out GameObject colliderObj)
	{
        hiResObj = new GameObject("Generated - HiResObj");
        hiResObj.transform.parent = containerObj.transform;
        hiResObj.transform.position = containerObj.transform.position;
        hiResObj.transform.rotation = containerObj.transform.rotation;

        lowResObj = new GameObject("Generated - LowResObj");
        lowResObj.transform.parent = containerObj.transform;
        lowResObj.transform.position = containerObj.transform.position;
        lowResObj.transform.rotation = containerObj.transform.rotation;

        colliderObj = new GameObject("Generated - ColliderObj");
        colliderObj.transform.parent = containerObj.transform;
        colliderObj.transform.position = containerObj.transform.position;
        colliderObj.transform.rotation = containerObj.transform.rotation;

        foreach (TrackSubShapeDefinition shapeData in Track.definitions.GetShape(shapeType).subShapes)
        {
            Mesh hiResExtruded = new Mesh();
            hiResExtruded.hideFlags = HideFlags.DontSave;
            hiResExtruded.name = "GENERATED - hiResMesh";
            ExtrudeShape(shapeData, hiResSections, hiResExtruded);

            Mesh lowResExtruded = new Mesh();
            lowResExtruded.hideFlags = HideFlags.DontSave;
            lowResExtruded.name = "GENERATED - lowResMesh";
            ExtrudeShape(shapeData, lowResSections, lowResExtruded);

            GameObject hiResObj2 = new GameObject("HiResSubShapeObj", typeof(MeshFilter), typeof(MeshRenderer));
            hiResObj2.transform.parent = hiResObj.transform;
            hiResObj2.transform.position = containerObj.transform.position;
            hiResObj2.transform.rotation = containerObj.transform.rotation;
            hiResObj2.GetComponent<MeshFilter>().sharedMesh = hiResExtruded;
            hiResObj2.GetComponent<MeshRenderer>().sharedMaterial = shapeData.material;

            GameObject lowResObj2 = new GameObject("LowResSubShapeObj", typeof(MeshFilter), typeof(MeshRenderer));
            lowResObj2.transform.parent = lowResObj.transform;
            lowResObj2.transform.position = containerObj.transform.position;
            lowResObj2.transform.rotation = containerObj.transform.rotation;
            lowResObj2.GetComponent<MeshFilter>().sharedMesh = lowResExtruded;
            lowResObj2.GetComponent<MeshRenderer>().sharedMaterial = shapeData.material;

            GameObject colliderObj2 = new GameObject("ColliderSubShapeObj", typeof(MeshCollider));
            colliderObj2.transform.parent = colliderObj.transform;
            colliderObj2.transform.position = containerObj.transform.position;
            colliderObj2.transform.rotation = containerObj.transform.rotation;
            colliderObj2.GetComponent<MeshCollider>().sharedMesh = hiResExtruded;
            colliderObj2.GetComponent<MeshCollider>().sharedMaterial = shapeData.physicalMaterial;

            // Sub-shapes not flagged as colliders still get a MeshCollider, but it is a trigger on
            // the TrackAvoidanceHelper layer, and their renderers are tagged NoFadein.
            if (!shapeData.isCollider)
            {
                colliderObj2.gameObject.layer = LayerMask.NameToLayer("TrackAvoidanceHelper");
                colliderObj2.collider.isTrigger = true;

                hiResObj2.tag = "NoFadein";
                lowResObj2.tag = "NoFadein";
            }
        }
	}

	/// <summary>
	/// Puts one pillar instance at the middle section; with 21 sections the index is 10. The world
	/// pose comes from the element's stored position and rotation, not from the container's
	/// transform.
	/// </summary>
	private static void AddPillar(GameObject containerObj, TrackElementData trackData, Matrix4x4[] sections)
	{
		int index = Mathf.FloorToInt(sections.Length / 2);

		Matrix4x4 pillarSection = Matrix4x4.TRS(trackData.position, trackData.rotation, Vector3.one) * sections[index];
		
		Vector3 position = pillarSection.MultiplyPoint(Vector3.zero);
		// LookRotation points the pillar's forward straight up, with its up along the track
		// direction at that section, before the fixed extra rotation is applied.
		Quaternion rotation = Quaternion.LookRotation(Vector3.up, pillarSection.MultiplyVector(Vector3.forward)) * Quaternion.Euler(0, 90, 90);
		GameObject pillarObj = Instantiate(Track.manager.pillarPrefab, position, rotation) as GameObject;
		pillarObj.transform.parent = containerObj.transform;
	}

	/// <summary>
	/// For each collider sub-shape mesh of the shape, copies its vertices, triangles, UVs and
	/// normals into a new cap mesh used by both a renderer and a collider. The cap is posed at the
	/// container's world matrix times the given section.
	/// </summary>
	private static void CreateCap(GameObject containerObj, TrackShapeType shapeType, Matrix4x4 localTransform, bool flip)
	{
		List<Mesh> capMeshes = new List<Mesh>();
		foreach (TrackSubShapeDefinition shapeData in Track.definitions.GetShape(shapeType).subShapes)
		{
			if (shapeData.isCollider)
				capMeshes.Add(shapeData.mesh);
		}

		foreach (Mesh mesh in capMeshes)
		{
			Mesh capMesh = new Mesh();
			capMesh.hideFlags = HideFlags.DontSave;
			capMesh.name = "GENERATED - capMesh";
			capMesh.vertices = mesh.vertices;
			capMesh.triangles = mesh.triangles;
			capMesh.uv = mesh.uv;
			capMesh.normals = mesh.normals;

			GameObject capObj = new GameObject("CapObj", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
			capObj.transform.parent = containerObj.transform;

			Matrix4x4 capTransform = containerObj.transform.localToWorldMatrix * localTransform;
			MatrixUtils.TransformByMatrix(capTransform, capObj.transform);

			capObj.GetComponent<MeshFilter>().sharedMesh = capMesh;
			capObj.GetComponent<MeshRenderer>().sharedMaterial = Track.manager.capMaterial;
			capObj.GetComponent<MeshCollider>().sharedMesh = capMesh;

			// The start cap is mirrored along its local z by a negative scale.
			if (flip)
				capObj.transform.localScale = new Vector3(1, 1, -1);
		}
	}

	/// <summary>
	/// Creates a new EndPoint object and places it through SetTriggerAndEndPoint; sections must not
	/// be empty.
	/// </summary>
	public static void CreateTriggerAndEndPoint(Matrix4x4[] sections, GameObject containerObj, out Transform endPoint)
	{
		endPoint = new GameObject("EndPoint").transform;
		SetTriggerAndEndPoint(sections, containerObj, endPoint);
	}

	/// <summary>
	/// Parents the end point to the container and sets it in container space: position at the last
	/// section's origin, rotation from that section's forward and up. It can also be called again
	/// to move an existing end point.
	/// </summary>
	public static void SetTriggerAndEndPoint(Matrix4x4[] sections, GameObject containerObj, Transform endPoint)
	{
		Vector3 dir = sections[sections.Length - 1].MultiplyVector(Vector3.forward);
		Vector3 up = sections[sections.Length - 1].MultiplyVector(Vector3.up);

		endPoint.parent = containerObj.transform;
		endPoint.localRotation = Quaternion.LookRotation(dir, up);
		endPoint.localPosition = sections[sections.Length - 1].MultiplyPoint(Vector3.zero);
	}

	/// <summary>
	/// Takes the default list from the prefab definition for prefab data, or from the start shape
	/// definition for generated data.
	/// </summary>
	public static void AddDefaultAttachments(GameObject containerObj, Matrix4x4[] sections, TrackElementData trackData)
	{
		List<TrackAttachmentType> attachments = new List<TrackAttachmentType>();

		if (trackData as TrackElementPrefabData)
			attachments.AddRange(Track.definitions.GetPrefab((trackData as TrackElementPrefabData).prefabType).attachments);

		if (trackData as TrackElementGeneratedData)
			attachments.AddRange(Track.definitions.GetShape((trackData as TrackElementGeneratedData).startShape).attachments);

		AddAttachments(containerObj, attachments, sections, trackData);
	}

	/// <summary>
	/// Returns one object per listed type and skips None entries. A type listed twice makes
	/// Dictionary.Add throw after its first object was already instantiated.
	/// </summary>
	public static Dictionary<TrackAttachmentType, GameObject> AddAttachments(GameObject containerObj, List<TrackAttachmentType> attachments, Matrix4x4[] sections, TrackElementData trackData)
	{
		Dictionary<TrackAttachmentType, GameObject> attachmentGameObjs = new Dictionary<TrackAttachmentType, GameObject>();

		foreach (TrackAttachmentType type in attachments)
		{
			if (type == TrackAttachmentType.None)
			    continue;
			
			attachmentGameObjs.Add(type, AddAttachment(containerObj, type, sections, trackData));
		}

		return attachmentGameObjs;
	}

	/// <summary>
	/// Instantiates the attachment prefab once, or count times spread along the sections, and
	/// returns the single object that stands for the whole attachment.
	/// </summary>
	public static GameObject AddAttachment(GameObject containerObj, TrackAttachmentType attachmentType, Matrix4x4[] sections, TrackElementData trackData)
	{
		GameObject attachmentObj = null;
		TrackAttachmentDefinition attachmentDefinition = Track.definitions.GetAttachment(attachmentType);

		int count = 1;
		
		if (attachmentDefinition.count > 1)
		{
			// Repeating attachments are scaled by path length, with definition.count per 150
			// units; 300 units with count 2 gives 4. A piece too short for one still gets one.
			count = Mathf.Max(1, Mathf.RoundToInt(TrackUtils.CalculateSectionLength(sections) / 150f * attachmentDefinition.count));
		}
		
		for (int i = 0; i < count; i++)
		{
			int index = 0;
			if (count > 1)
				index = Mathf.FloorToInt((float)i / count * sections.Length);
			else
			{
				// A single instance uses the first section unless the definition asks for Center
				// (21 sections give floor(10.5) = 10) or End (the last section).
				if (attachmentDefinition.position == TrackAttachmentPosition.Center)
					index = Mathf.FloorToInt(sections.Length / 2f);
				if (attachmentDefinition.position == TrackAttachmentPosition.End)
					index = sections.Length -1;
			}


			Vector3 dir = sections[index].MultiplyVector(Vector3.forward);
			Vector3 up = sections[index].MultiplyVector(Vector3.up);
			
			// The offset is in section space: the section origin, raised to the shape's plane
			// height when the definition asks for the track plane.
			Vector3 pos = Vector3.zero;
			if (attachmentDefinition.verticalPosition == TrackAttachmentVerticalPosition.TrackPlane)
			{
				TrackShapeDefinition shapeDefinition = Track.definitions.GetShape(trackData.startShape);
				pos.y = shapeDefinition.planeHeight;
			}

			// The local section matrix is taken into world space through the container before the
			// instance is placed.
			Vector3 position = (containerObj.transform.localToWorldMatrix * sections[index]).MultiplyPoint(pos);
			
			Quaternion rotation = containerObj.transform.rotation * Quaternion.LookRotation(dir, up);
			GameObject singleObj = Instantiate(attachmentDefinition.prefab, position, rotation) as GameObject;
			
			// The first pass creates the root: an empty group at the container's pose for repeats,
			// or else the single instance itself. Either way the root is parented to the
			// container, and later instances go under it.
			if (!attachmentObj)
			{
				if (count > 1)
				{
					attachmentObj = new GameObject();
                    attachmentObj.transform.position = containerObj.transform.position;
                    attachmentObj.transform.rotation = containerObj.transform.rotation ;
				}
				else
					attachmentObj = singleObj;
				
				attachmentObj.transform.parent = containerObj.transform;
			}
			
			if (singleObj != attachmentObj)
				singleObj.transform.parent = attachmentObj.transform;
		}
		
		attachmentObj.name = "Attachment - " + attachmentType.ToString();
		
		// A repeat group is a new object with only a Transform, so only a single instance whose
		// prefab has TrackAttachment is tagged with its type and element.
		TrackAttachment attachmentTag = attachmentObj.GetComponent<TrackAttachment>();
		if (attachmentTag)
		{
			attachmentTag.type = attachmentType;
			attachmentTag.trackElement = containerObj.GetComponent<TrackElement>();
		}

		return attachmentObj;
	}


	/// <summary>
	/// Extrudes the sub-shape's secondary-UV mesh through each section matrix using its precomputed
	/// edges, then solves tangents on the result.
	/// </summary>
	public static void ExtrudeShape(TrackSubShapeDefinition shapeData, Matrix4x4[] extrusion, Mesh extrudedMesh)
	{
		MeshExtrusion.ExtrudeMesh(shapeData.meshWithSecondaryUvs, extrudedMesh, extrusion, shapeData.precomputedShapeEdges, true);
		TangentSolver.Solve (extrudedMesh);
	}

	public static Matrix4x4[] GetSections(TrackElementGeneratedData trackData, int numSections)
	{
		return GetSections(trackData.position, trackData.rotation, trackData.angle, trackData.slope, trackData.torque, trackData.length, numSections);
	}	

	public static Matrix4x4[] GetSections(TrackPrefabType prefabType)
	{
		return Track.definitions.GetPrefab(prefabType).LoadSections();
	}

	/// <summary>
	/// Builds numSections local matrices starting at identity, each one the previous matrix times a
	/// fixed step, so the chain bends evenly. numSections must be at least 2, because the step
	/// divides by numSections - 1.
	/// </summary>
	public static Matrix4x4[] GetSections(Vector3 position, Quaternion rotation, float angle, float slope, float torque, float length, int numSections)
	{
		Matrix4x4 startTransform = Matrix4x4.TRS(position, rotation, Vector3.one);

		// Step length along z: length 100 with 21 sections moves 5 units per step.
		Vector3 pos = new Vector3(0, 0, length) / (numSections - 1);
		
		// Current pitch of the start rotation in degrees: a level forward gives 90 - 90 = 0, and a
		// forward tilted 45 degrees upward gives -45. The target pitch slope * length becomes a
		// change from this value, capped at maxSlope * length in either direction.
		float currentSlope = Vector3.Angle(startTransform.MultiplyVector(Vector3.forward), Vector3.up) - 90f;
		float slopeDelta = slope * length - currentSlope;
		slopeDelta = Mathf.Clamp(slopeDelta, -TrackGenerateSettings.maxSlope * length, TrackGenerateSettings.maxSlope * length);
		
		// Current roll, measured the same way from the right axis with the sign flipped; a level
		// right axis gives 0.
		float currentTorque = -Vector3.Angle(startTransform.MultiplyVector(Vector3.right), Vector3.up) + 90f;
		float torqueDelta = torque * length - currentTorque;
		torqueDelta = Mathf.Clamp(torqueDelta, -TrackGenerateSettings.maxTorque * length, TrackGenerateSettings.maxTorque * length);
		
		// Yaw is neither measured against the start nor clamped: angle 0.9 over length 100 turns
		// 90 degrees, which is 4.5 degrees per step with 21 sections.
		float angleDelta = angle * length;
		
		Vector3 rot = new Vector3(slopeDelta, angleDelta, torqueDelta);
		rot /= (numSections - 1);
		Quaternion deltaRotation = Quaternion.Euler(rot);
		
		float scaleX = 1;
		float scaleY = 1;
		
		Vector3 scale = new Vector3(scaleX, scaleY, 1);
		
		// Scale stays 1 on every axis, so each step only moves and turns.
		Matrix4x4 toNextSection = Matrix4x4.TRS(pos, deltaRotation, scale);
		Matrix4x4[] sections = new Matrix4x4[numSections];
		sections[0] = Matrix4x4.identity;
		
		for (int i = 1; i < numSections; i++)
		{
			// Multiplying on the right applies each step in the previous section's frame, so the
			// turns add up along the curve.
			sections[i] = sections[i -1] * toNextSection;
		}

		return sections;
	}

	/// <summary>
	/// Places one instance of the prefab at the container's pose and returns it as the hi-res,
	/// low-res and collider object alike, with sections read from the definition.
	/// </summary>
	private static GameObject InstantiatePrefab(GameObject containerObj, TrackElementPrefabData trackData, out GameObject hiResObj, out GameObject lowResObj, out GameObject colliderObj, out Transform endPoint, out Matrix4x4[] sections)
	{
		TrackPrefabDefinition prefabDefinition = Track.definitions.GetPrefab(trackData.prefabType);
		GameObject prefab = Instantiate(prefabDefinition.prefab, containerObj.transform.position, containerObj.transform.rotation) as GameObject;
		prefab.transform.parent = containerObj.transform;

		hiResObj = prefab;
		lowResObj = prefab;
		colliderObj = prefab;

		sections = GetSections(trackData.prefabType);

		CreateTriggerAndEndPoint(sections, containerObj, out endPoint);

		// Every MeshCollider under the container gets the manager's track material through the
		// material property.
		MeshCollider[] allColliders = containerObj.GetComponentsInChildren<MeshCollider>();
		foreach (MeshCollider collider in allColliders)
		{
			collider.material = Track.manager.physicalTrackMaterial;
		}

		if (trackData.hasPillar)
			AddPillar(containerObj, trackData, sections);
		
		return containerObj;
	}
}
