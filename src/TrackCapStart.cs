/*
 * Closes off the start of the track with a mesh copied from the first element's end shape. It
 * keeps one generated mesh and rebuilds both the mesh and its pose whenever Track.manager creates,
 * destroys or clears elements. A track direction change only moves it. The same mesh feeds both
 * the mesh filter and the collider.
 */
using UnityEngine;

public class TrackCapStart : uLink.MonoBehaviour
{
    public MeshFilter endShapeFilter;
    public MeshCollider endShapeCollider;

    private Mesh mesh;
	
    private void Awake()
	{
		// Starts at the origin, the same pose UpdatePosition uses for an empty track.
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;

        // Owned by this component and destroyed in OnDestroy.
        mesh = new Mesh();
		mesh.name = "Cap - GENERATED";

        UpdateMesh();
	}
	
    private void Start()
    {
        Track.manager.OnElementCreate += OnElementCreate;
        Track.manager.OnElementDestroy += OnElementDestroy;
        Track.manager.OnClear += OnClear;
        Track.manager.OnTrackDirectionChange += OnTrackDirectionChange;
    }

    private void OnDestroy()
    {
        if (Track.manager)
        {
            Track.manager.OnElementCreate -= OnElementCreate;
            Track.manager.OnElementDestroy -= OnElementDestroy;
            Track.manager.OnClear -= OnClear;
            Track.manager.OnTrackDirectionChange -= OnTrackDirectionChange;
        }

        if (mesh)
        {
            Destroy(mesh);
        }
    }

    private void OnElementCreate(TrackElement newElement)
    {
        UpdateMesh(); UpdatePosition();
    }

    private void OnElementDestroy(TrackElement track)
    {
        UpdateMesh(); UpdatePosition();
    }

    private void OnClear()
    {
        UpdateMesh(); UpdatePosition();
    }

    private void OnTrackDirectionChange(TrackDirection newDir)
    {
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        if (Track.manager.trackElements.Count == 0)
        {
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
        }
        else if (Track.manager.direction == TrackDirection.Backward && Track.manager.lastElement.trackData.direction != TrackDirection.Backward)
        {
            transform.position = Track.manager.firstElement.endPoint.position;
            transform.rotation = Track.manager.firstElement.endPoint.rotation * Quaternion.Euler(0f, 180f, 0f);
        }
        else
        {
            transform.position = Track.manager.firstElement.transform.position;
            transform.rotation = Track.manager.firstElement.transform.rotation;
        }
    }
     
    /// <summary>
    /// Uses the first sub-shape marked isCollider; with no first element or no such sub-shape, the
    /// mesh stays cleared but is still assigned.
    /// </summary>
    private void UpdateMesh()
    {
        Mesh colliderMesh = null;
        if (Track.manager.firstElement)
        {
            foreach (TrackSubShapeDefinition subShape in Track.definitions.GetShape(Track.manager.firstElement.trackData.endShape).subShapes)
            {
                if (subShape.isCollider)
                {
                    colliderMesh = subShape.mesh;
                    break;
                }
            }
        }

        mesh.Clear();

        if (colliderMesh)
        {
            mesh.vertices = colliderMesh.vertices;
            mesh.triangles = colliderMesh.triangles;
            mesh.uv = colliderMesh.uv;
            mesh.normals = colliderMesh.normals;
        }

        // Assigned to both each time, so the collider also takes the rebuilt geometry.
        endShapeFilter.sharedMesh = endShapeCollider.sharedMesh = mesh;
    }
}
