// Stand-in for UnityEngine.Rigidbody, ConstantForce, Collision and ContactPoint (Unity 4). Plain for now: values held.
namespace UnityEngine
{
	public partial class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float mass { get; set; } = 1f;
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - transform.position); }
		public void AddForce(Vector3 force) { }
		public void AddForceAtPosition(Vector3 force, Vector3 position) { }
		public void MoveRotation(Quaternion rot) { rotation = rot; }
		public void WakeUp() { }
		public RaycastHit[] SweepTestAll(Vector3 direction, float distance) { return new RaycastHit[0]; }
	}

	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126,
	}

	public partial class ConstantForce : Behaviour
	{
		public Vector3 force { get; set; }
	}

	public partial class Collision
	{
		public ContactPoint[] contacts { get; set; }
		public Vector3 relativeVelocity { get; set; }
	}

	public partial struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
	}
}
