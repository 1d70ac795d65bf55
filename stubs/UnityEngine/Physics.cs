// Stand-in for UnityEngine.Physics and RaycastHit (Unity 4). Plain for now: queries find nothing.
namespace UnityEngine
{
	public static partial class Physics
	{
		// Called by the frame loop after each FixedUpdate with the fixed step.
		internal static void Simulate(float step) { }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, -5); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, -5); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }
		public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit hit; return Raycast(ray.origin, ray.direction, out hit, distance, layerMask); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance, int layerMask) { return new RaycastHit[0]; }
		public static bool CheckSphere(Vector3 position, float radius) { return CheckSphere(position, radius, -5); }
		public static bool CheckSphere(Vector3 position, float radius, int layerMask) { return false; }

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return false; }
	}

	public partial struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
}
