// Stand-in for UnityEngine.Physics (Unity 4): scene queries against the box, sphere and mesh colliders
// of the scene, and the fixed step: rigidbody integration and trigger messages. No collision response.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Physics
	{
		// Every layer but "Ignore Raycast", as Unity's queries use when no mask is given.
		internal const int DefaultRaycastLayers = ~(1 << 2);

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Ray ray, float distance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(ray.origin, ray.direction, out hit, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Nearest(Cast(origin, direction, 0f, distance, layerMask, true), out hitInfo);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		// A sphere that already overlaps a collider at its start does not hit it.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Nearest(Cast(origin, direction, radius, distance, layerMask, false), out hitInfo);
		}

		// Colliders the sphere overlaps at its start come back with distance 0.
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, radius, distance, layerMask, true).ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider c in Colliders(layerMask))
				if (Geometry.Near(c.worldBounds, position, radius) && c.OverlapSphere(position, radius)) return true;
			return false;
		}

		// The project's layer collision matrix: every layer collides with every layer.
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return false; }

		// The enabled colliders of active scene objects on the mask's layers, their world shapes brought up to date.
		internal static List<Collider> Colliders(int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Prepare()) list.Add(c);
			return list;
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float distance, int layerMask, bool keepOverlaps)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			if (d.sqrMagnitude == 0f) return hits;
			foreach (Collider c in Colliders(layerMask))
			{
				float t; Vector3 p, n;
				if (Geometry.Crosses(c.worldBounds, origin, d, radius, distance)
					&& c.Cast(origin, d, radius, distance, out t, out p, out n) && (t > 0f || keepOverlaps))
					hits.Add(new RaycastHit(c, p, n, t));
			}
			return hits;
		}

		static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			foreach (RaycastHit h in hits)
				if (hitInfo.collider == null || h.distance < hitInfo.distance) hitInfo = h;
			return hits.Count > 0;
		}

		// Pairs of colliders touching since the last step, either order, compared by reference.
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(new PairComparer());

		// Called by the frame loop after each FixedUpdate: bodies move, then trigger messages go out.
		internal static void Simulate(float step)
		{
			Rigidbody[] bodies = Object.FindObjectsOfType<Rigidbody>();
			foreach (Rigidbody body in bodies) body.Integrate(step);
			if (bodies.Length == 0 && touching.Count == 0) return;

			List<Collider> all = Colliders(~0);
			List<(Collider, Collider)> now = new List<(Collider, Collider)>();
			HashSet<(Collider, Collider)> seen = new HashSet<(Collider, Collider)>(new PairComparer());
			foreach (Collider a in all)
			{
				Rigidbody body = a.attachedRigidbody;
				if (body == null) continue;
				foreach (Collider b in all)
					if ((a.isTrigger || b.isTrigger) && b.attachedRigidbody != body && Overlap(a, b) && seen.Add((a, b)))
						now.Add((a, b));
			}
			foreach ((Collider a, Collider b) in now)
				Send(a, b, touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach ((Collider a, Collider b) in touching)
				if (!seen.Contains((a, b)) && Live(a) && Live(b)) Send(a, b, "OnTriggerExit");
			touching = seen;
		}

		// A collider that is disabled or gone leaves its pairs without OnTriggerExit, as in Unity 4.
		static bool Live(Collider c) { return c && c.enabled && c.gameObject.activeInHierarchy; }

		static void Send(Collider a, Collider b, string message)
		{
			if (!Live(a) || !Live(b)) return;
			Tell(a, b, message);
			Tell(b, a, message);
		}

		// To the collider's object and, when it is another one, its rigidbody's.
		static void Tell(Collider self, Collider other, string message)
		{
			self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject)
				body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		static bool Overlap(Collider a, Collider b)
		{
			if (!Geometry.Near(a.worldBounds, b.worldBounds)) return false;
			if (a is SphereCollider) return b.OverlapSphere(((SphereCollider)a).worldCenter, ((SphereCollider)a).worldRadius);
			if (b is SphereCollider) return a.OverlapSphere(((SphereCollider)b).worldCenter, ((SphereCollider)b).worldRadius);
			if (a is BoxCollider) return b.OverlapBox(((BoxCollider)a).WorldBox(Vector3.zero));
			if (b is BoxCollider) return a.OverlapBox(((BoxCollider)b).WorldBox(Vector3.zero));
			return true;
		}

		class PairComparer : IEqualityComparer<(Collider, Collider)>
		{
			public bool Equals((Collider, Collider) x, (Collider, Collider) y)
			{
				return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2)
					|| ReferenceEquals(x.Item1, y.Item2) && ReferenceEquals(x.Item2, y.Item1);
			}

			public int GetHashCode((Collider, Collider) p)
			{
				return RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
			}
		}
	}
}
