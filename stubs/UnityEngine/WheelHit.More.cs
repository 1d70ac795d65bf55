// Stand-in for UnityEngine.WheelHit (Unity 4), the members beside the point: what the ground contact met.
namespace UnityEngine
{
	public partial struct WheelHit
	{
		public Collider collider { get; set; }
		public Vector3 normal { get; set; }
		public float sidewaysSlip { get; set; }
	}
}
