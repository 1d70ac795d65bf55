// Stand-in for the MeshExtrusion script: extrudes the outline of a cross-section mesh along a
// chain of sections (one Matrix4x4 each), so a track piece is real geometry. Every outline edge
// becomes a strip of quads between neighbouring sections; the ends are left open (caps are made
// apart). u comes from the cross-section, v runs from 0 to 1 along the sections.
using System.Collections.Generic;
using UnityEngine;

public static class MeshExtrusion
{
	public class Edge
	{
		// The two cross-section vertices, in the winding of the triangle the edge belongs to.
		public int[] vertexIndex = new int[2];
	}

	// The outline of a mesh: the edges that only one triangle has.
	public static Edge[] BuildManifoldEdges(Mesh mesh)
	{
		int[] triangles = mesh.triangles;
		Dictionary<long, Edge> open = new Dictionary<long, Edge>();
		for (int i = 0; i < triangles.Length; i++)
		{
			int a = triangles[i], b = triangles[i % 3 == 2 ? i - 2 : i + 1];
			long reverse = ((long)b << 32) | (uint)a;
			if (open.ContainsKey(reverse)) open.Remove(reverse);
			else open[((long)a << 32) | (uint)b] = new Edge { vertexIndex = new[] { a, b } };
		}
		return new List<Edge>(open.Values).ToArray();
	}

	public static void ExtrudeMesh(Mesh srcMesh, Mesh extrudedMesh, Matrix4x4[] extrusion, Edge[] edges, bool invertFaces)
	{
		Vector3[] srcVertices = srcMesh.vertices;
		Vector2[] srcUv = srcMesh.uv;
		int rowLength = edges.Length * 2;
		Vector3[] vertices = new Vector3[rowLength * extrusion.Length];
		Vector2[] uv = new Vector2[vertices.Length];
		int[] triangles = new int[edges.Length * 6 * Mathf.Max(0, extrusion.Length - 1)];
		int t = 0;
		for (int s = 0; s < extrusion.Length; s++)
		{
			float v = extrusion.Length > 1 ? (float)s / (extrusion.Length - 1) : 0f;
			for (int e = 0; e < edges.Length; e++)
			{
				for (int k = 0; k < 2; k++)
				{
					int src = edges[e].vertexIndex[k], dst = s * rowLength + e * 2 + k;
					vertices[dst] = extrusion[s].MultiplyPoint(srcVertices[src]);
					if (srcUv != null && src < srcUv.Length) uv[dst] = new Vector2(srcUv[src].x, v);
				}
				if (s == 0) continue;
				int a = (s - 1) * rowLength + e * 2, b = a + 1, c = a + rowLength, d = c + 1;
				int[] quad = invertFaces ? new[] { a, b, c, b, d, c } : new[] { a, c, b, b, c, d };
				quad.CopyTo(triangles, t);
				t += 6;
			}
		}
		extrudedMesh.Clear();
		extrudedMesh.vertices = vertices;
		extrudedMesh.uv = uv;
		extrudedMesh.triangles = triangles;
		extrudedMesh.RecalculateNormals();
		extrudedMesh.RecalculateBounds();
	}
}
