/*
 * Holds the setup of one prefab track type and reads its section matrices from the
 * TrackElementSections component, taken from the sections prefab when one is set and from the main
 * prefab otherwise. GetBounds and the selection gizmo both work from the origins of those
 * sections.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackPrefabDefinition : uLink.MonoBehaviour
{
	public GameObject prefab;
	public GameObject sectionsPrefab;

	public TrackPrefabType type;

	public bool createPillar = true;
	public TrackShapeType startShape;
	public TrackShapeType endShape;

	public List<TrackAttachmentType> attachments;

	public bool createEndCap;
	public bool createStartCap;

	public float normalGravity;

	public bool doCheck;

	public PhysicMaterial physicMaterial;

	public CameraUpVector cameraUpVector = CameraUpVector.World;

	/// <summary>
	/// Cache for GetBounds; it is filled on the first call and never cleared, so later changes to
	/// the sections are not reflected.
	/// </summary>
	private bool boundsCalculated;
	private Bounds _bounds;

	public Matrix4x4[] LoadSections()
	{
		Matrix4x4[] sections = null;
		if (sectionsPrefab)
		{
			// The sections prefab is instantiated, read and destroyed at once, so each call makes
			// and removes a temporary clone.
			GameObject sectionsPrefabClone = Instantiate(sectionsPrefab) as GameObject;
			sections = sectionsPrefabClone.GetComponent<TrackElementSections>().sections;
			DestroyImmediate(sectionsPrefabClone);
		}
		else
			sections = prefab.GetComponent<TrackElementSections>().sections;

		return sections;
	}

	public Bounds GetBounds()
	{
		if (!boundsCalculated)
		{
			Matrix4x4[] sections = LoadSections();
			_bounds = new Bounds(sections[0].MultiplyPoint(Vector3.zero), Vector3.zero);
			
			for (int i = 0; i < sections.Length; i++)
			{
				_bounds.Encapsulate(sections[i].MultiplyPoint(Vector3.zero));
			}

            // Bounds.Expand grows the size by this amount, which adds 25, 15 and 25 units on each
            // side.
            _bounds.Expand(new Vector3(50.0f, 30.0f, 50.0f));
			
			boundsCalculated = true;
		}
		return _bounds;
	}

	void OnDrawGizmosSelected()
	{
		if (!sectionsPrefab)
			return;

		Gizmos.DrawWireCube(GetBounds().center, GetBounds().size);

		// The sections are loaded again on every gizmo draw, so each draw makes a fresh temporary
		// clone.
		Matrix4x4[] sections = LoadSections();

		for (int i = 1; i < sections.Length; i++)
		{
			Gizmos.DrawLine(sections[i-1].MultiplyPoint(Vector3.zero), sections[i].MultiplyPoint(Vector3.zero));
		}

	}
}
