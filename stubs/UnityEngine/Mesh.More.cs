// Stand-in for UnityEngine.Mesh, physics part: the collider reads the arrays without copies.
namespace UnityEngine
{
	public sealed partial class Mesh
	{
		internal Vector3[] rawVertices { get { return m_Vertices; } }
		internal int[] rawTriangles { get { return m_Triangles; } }
	}
}
