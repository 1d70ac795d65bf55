// Stand-in for UnityEngine.Mesh, tangent part: what TangentSolver computes.
namespace UnityEngine
{
	public sealed partial class Mesh
	{
		public Vector4[] tangents { get; set; }
	}
}
