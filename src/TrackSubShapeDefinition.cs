using UnityEngine;

/// <summary>
/// One cross-section of a track shape, extruded along the sections of a piece. Sub-shapes that are
/// not colliders become triggers that only keep new pieces away.
/// </summary>
[System.Serializable]
public class TrackSubShapeDefinition
{
	public Mesh mesh;
	public Mesh meshWithSecondaryUvs;
	public Mesh lineMesh;
	public Material material;
	public PhysicMaterial physicalMaterial;
	public bool isCollider = true;
	public bool showLines = true;
	public MeshExtrusion.Edge[] precomputedShapeEdges;
	public MeshExtrusion.Edge[] precomputedLineShapeEdges;

	/// <summary>
	/// The shapes' art is missing: this is the plain cross-section, a flat road of the given half
	/// width, its surface at height 0, with low rims along both edges.
	/// </summary>
	public static TrackSubShapeDefinition CreateRoad(float halfWidth, Material material, bool isCollider)
	{
		float rim = 1.0f;
		float rimHeight = 1.5f;
		float thickness = 1.0f;
		float inner = halfWidth - rim;

		Vector3[] vertices = {
			new Vector3(-halfWidth, -thickness, 0), new Vector3(-inner, -thickness, 0), new Vector3(inner, -thickness, 0),
			new Vector3(halfWidth, -thickness, 0), new Vector3(halfWidth, rimHeight, 0), new Vector3(inner, rimHeight, 0),
			new Vector3(inner, 0, 0), new Vector3(-inner, 0, 0), new Vector3(-inner, rimHeight, 0), new Vector3(-halfWidth, rimHeight, 0)
		};
		Vector2[] uv = new Vector2[vertices.Length];
		Vector3[] normals = new Vector3[vertices.Length];
		for (int i = 0; i < vertices.Length; i++)
		{
			uv[i] = new Vector2((vertices[i].x + halfWidth) / (2 * halfWidth), 0);
			normals[i] = Vector3.back;
		}

		Mesh mesh = new Mesh();
		mesh.name = "Road";
		mesh.vertices = vertices;
		// Left rim, road, right rim.
		mesh.triangles = new int[] { 0, 1, 7, 0, 7, 8, 0, 8, 9, 1, 2, 6, 1, 6, 7, 6, 2, 3, 6, 3, 4, 6, 4, 5 };
		mesh.uv = uv;
		mesh.normals = normals;
		mesh.RecalculateBounds();

		TrackSubShapeDefinition subShape = new TrackSubShapeDefinition();
		subShape.mesh = subShape.meshWithSecondaryUvs = mesh;
		subShape.precomputedShapeEdges = MeshExtrusion.BuildManifoldEdges(mesh);
		subShape.material = material;
		subShape.isCollider = isCollider;
		return subShape;
	}
}
