// Stand-in for the TangentSolver script: per-vertex tangents (w = handedness) from a mesh's
// triangles, uvs and normals, written to Mesh.tangents.
using UnityEngine;

public static class TangentSolver
{
	public static void Solve(Mesh mesh)
	{
		Vector3[] vertices = mesh.vertices, normals = mesh.normals;
		Vector2[] uv = mesh.uv;
		int[] triangles = mesh.triangles;
		Vector3[] tan = new Vector3[vertices.Length], bitan = new Vector3[vertices.Length];
		for (int i = 0; i + 2 < triangles.Length; i += 3)
		{
			int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
			Vector3 e1 = vertices[b] - vertices[a], e2 = vertices[c] - vertices[a];
			Vector2 d1 = uv[b] - uv[a], d2 = uv[c] - uv[a];
			float det = d1.x * d2.y - d2.x * d1.y;
			if (Mathf.Abs(det) < 1e-12f) continue;
			float r = 1f / det;
			Vector3 sdir = (e1 * d2.y - e2 * d1.y) * r, tdir = (e2 * d1.x - e1 * d2.x) * r;
			foreach (int v in new[] { a, b, c })
			{
				tan[v] += sdir;
				bitan[v] += tdir;
			}
		}
		Vector4[] tangents = new Vector4[vertices.Length];
		for (int v = 0; v < vertices.Length; v++)
		{
			Vector3 n = normals[v];
			Vector3 tangent = (tan[v] - n * Vector3.Dot(n, tan[v])).normalized;
			float w = Vector3.Dot(Vector3.Cross(n, tangent), bitan[v]) < 0f ? -1f : 1f;
			tangents[v] = new Vector4(tangent.x, tangent.y, tangent.z, w);
		}
		mesh.tangents = tangents;
	}
}
