// Stand-in for UnityEngine's colliders (Unity 4): Collider, BoxCollider, SphereCollider, MeshCollider and
// WheelCollider with their world shapes for the scene queries, RaycastHit and WheelHit.
using System;

namespace UnityEngine
{
	public partial class Collider : Component
	{
		internal Bounds worldBounds;

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }
		/// <summary>
		/// The same object as sharedMaterial, unlike Unity, which gives this collider its own copy
		/// of a shared material when material is first read.
		/// </summary>
		public PhysicMaterial material { get { return sharedMaterial; } set { sharedMaterial = value; } }

		// The rigidbody on this object or the nearest parent that has one.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}

		/// <summary>
		/// Worked out even for a disabled collider, unlike Unity, which gives an empty box when the
		/// collider is disabled or its object is inactive.
		/// </summary>
		public Bounds bounds { get { Prepare(); return worldBounds; } }

		// Brings the world shape up to date; false for a collider without one.
		internal virtual bool Prepare() { return false; }

		// First contact of a sphere of radius r (0: a ray) moved from o along the unit direction d.
		internal virtual bool Cast(Vector3 o, Vector3 d, float r, float maxT, out float t, out Vector3 point, out Vector3 normal)
		{
			t = 0f; point = normal = Vector3.zero;
			return false;
		}

		internal virtual bool OverlapSphere(Vector3 c, float r) { return false; }
		internal virtual bool OverlapBox(Geometry.Convex box) { return false; }
	}

	public partial class BoxCollider : Collider
	{
		Matrix4x4 toWorld, toLocal;

		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool Prepare()
		{
			toWorld = transform.localToWorldMatrix;
			toLocal = toWorld.inverse;
			worldBounds = Geometry.BoundsOf(WorldBox(Vector3.zero).points);
			return true;
		}

		internal Geometry.Convex WorldBox(Vector3 offset)
		{
			Vector3 c = toWorld.MultiplyPoint3x4(center) + offset;
			Vector3 ex = toWorld.MultiplyVector(new Vector3(size.x * 0.5f, 0f, 0f));
			Vector3 ey = toWorld.MultiplyVector(new Vector3(0f, size.y * 0.5f, 0f));
			Vector3 ez = toWorld.MultiplyVector(new Vector3(0f, 0f, size.z * 0.5f));
			Vector3[] points = new Vector3[8];
			for (int i = 0; i < 8; i++)
				points[i] = c + ((i & 1) == 0 ? ex : -ex) + ((i & 2) == 0 ? ey : -ey) + ((i & 4) == 0 ? ez : -ez);
			// Face normals from the inverse's rows and edges from the axes, so that a flat box keeps them.
			Vector3[] faces = { new Vector3(toLocal.m00, toLocal.m01, toLocal.m02), new Vector3(toLocal.m10, toLocal.m11, toLocal.m12), new Vector3(toLocal.m20, toLocal.m21, toLocal.m22) };
			return new Geometry.Convex(points, faces, new[] { toWorld.MultiplyVector(Vector3.right), toWorld.MultiplyVector(Vector3.up), toWorld.MultiplyVector(Vector3.forward) });
		}

		Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 l = toLocal.MultiplyPoint3x4(p), lo = center - size * 0.5f, hi = center + size * 0.5f;
			return toWorld.MultiplyPoint3x4(new Vector3(Mathf.Clamp(l.x, lo.x, hi.x), Mathf.Clamp(l.y, lo.y, hi.y), Mathf.Clamp(l.z, lo.z, hi.z)));
		}

		internal override bool Cast(Vector3 o, Vector3 d, float r, float maxT, out float t, out Vector3 point, out Vector3 normal)
		{
			if (r > 0f) return Geometry.Advance(ClosestPoint, worldBounds, o, d, r, maxT, out t, out point, out normal);
			// A ray in the box's own space; a ray that starts inside does not hit it.
			point = normal = Vector3.zero;
			Vector3 lo = toLocal.MultiplyPoint3x4(o), ld = toLocal.MultiplyVector(d);
			float t0, t1;
			t = 0f;
			if (!Geometry.Clip(new Bounds(center, size), lo, ld, maxT, out t0, out t1) || t0 <= 0f) return false;
			// The face entered is the one the entry point lies farthest out on.
			Vector3 e = Vector3.Scale(lo + ld * t0 - center, new Vector3(1f / Math.Max(Math.Abs(size.x), 1e-6f), 1f / Math.Max(Math.Abs(size.y), 1e-6f), 1f / Math.Max(Math.Abs(size.z), 1e-6f)));
			float ax = Math.Abs(e.x), ay = Math.Abs(e.y), az = Math.Abs(e.z);
			Vector3 n = ax >= ay && ax >= az ? new Vector3(Math.Sign(e.x), 0f, 0f) : ay >= az ? new Vector3(0f, Math.Sign(e.y), 0f) : new Vector3(0f, 0f, Math.Sign(e.z));
			t = t0;
			point = o + d * t;
			// Normals go to the world with the inverse transpose.
			normal = new Vector3(toLocal.m00 * n.x + toLocal.m10 * n.y + toLocal.m20 * n.z,
				toLocal.m01 * n.x + toLocal.m11 * n.y + toLocal.m21 * n.z,
				toLocal.m02 * n.x + toLocal.m12 * n.y + toLocal.m22 * n.z).normalized;
			return true;
		}

		internal override bool OverlapSphere(Vector3 c, float r) { return (ClosestPoint(c) - c).sqrMagnitude <= r * r; }

		internal override bool OverlapBox(Geometry.Convex box) { return Geometry.Intersect(WorldBox(Vector3.zero), box); }
	}

	public partial class SphereCollider : Collider
	{
		internal Vector3 worldCenter;
		internal float worldRadius;

		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override bool Prepare()
		{
			Vector3 s = transform.lossyScale;
			worldCenter = transform.TransformPoint(center);
			worldRadius = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			worldBounds = new Bounds(worldCenter, Vector3.one * worldRadius * 2f);
			return true;
		}

		// A ray that starts inside does not hit it; a sphere that starts overlapping hits at 0.
		internal override bool Cast(Vector3 o, Vector3 d, float r, float maxT, out float t, out Vector3 point, out Vector3 normal)
		{
			t = 0f; point = normal = Vector3.zero;
			Vector3 m = o - worldCenter;
			float R = worldRadius + r, b = Vector3.Dot(m, d), c = m.sqrMagnitude - R * R;
			if (c <= 0f)
			{
				if (r == 0f) return false;
			}
			else
			{
				float disc = b * b - c;
				if (b > 0f || disc < 0f) return false;
				t = -b - (float)Math.Sqrt(disc);
				if (t > maxT) return false;
			}
			normal = (o + d * t - worldCenter).normalized;
			point = worldCenter + normal * worldRadius;
			return true;
		}

		internal override bool OverlapSphere(Vector3 c, float r) { return (c - worldCenter).sqrMagnitude <= (r + worldRadius) * (r + worldRadius); }

		internal override bool OverlapBox(Geometry.Convex box) { return box.OverlapSphere(worldCenter, worldRadius); }
	}

	public partial class MeshCollider : Collider
	{
		Mesh cachedMesh;
		Vector3[] cachedVertices;
		Matrix4x4 cachedMatrix;
		Vector3[] world;
		int[] triangles;
		Bounds[] triangleBounds;

		public Mesh sharedMesh { get; set; }

		// The mesh's triangles in world space, made again when the mesh or the transform changes.
		internal override bool Prepare()
		{
			if (sharedMesh == null) return false;
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3[] vertices = sharedMesh.rawVertices;
			if (cachedMesh != sharedMesh || cachedVertices != vertices || !Geometry.Same(m, cachedMatrix) || triangles != sharedMesh.rawTriangles)
			{
				cachedMesh = sharedMesh; cachedVertices = vertices; cachedMatrix = m; triangles = sharedMesh.rawTriangles;
				world = new Vector3[vertices.Length];
				for (int i = 0; i < vertices.Length; i++) world[i] = m.MultiplyPoint3x4(vertices[i]);
				triangleBounds = new Bounds[triangles.Length / 3];
				for (int i = 0; i < triangleBounds.Length; i++)
					triangleBounds[i] = Geometry.BoundsOf(new[] { world[triangles[i * 3]], world[triangles[i * 3 + 1]], world[triangles[i * 3 + 2]] });
				worldBounds = Geometry.BoundsOf(world);
			}
			return world.Length > 0;
		}

		// Both faces of a triangle are hit.
		internal override bool Cast(Vector3 o, Vector3 d, float r, float maxT, out float t, out Vector3 point, out Vector3 normal)
		{
			t = maxT; point = normal = Vector3.zero;
			bool hit = false;
			for (int i = 0; i < triangleBounds.Length; i++)
			{
				if (!Geometry.Crosses(triangleBounds[i], o, d, r, t)) continue;
				Vector3 a = world[triangles[i * 3]], b = world[triangles[i * 3 + 1]], c = world[triangles[i * 3 + 2]];
				float ti; Vector3 p, n;
				if (r == 0f ? Geometry.RayTriangle(o, d, a, b, c, t, out ti, out p, out n)
					: Geometry.Advance(q => Geometry.ClosestOnTriangle(q, a, b, c), triangleBounds[i], o, d, r, t, out ti, out p, out n))
				{
					hit = true; t = ti; point = p; normal = n;
					if (t == 0f) break;
				}
			}
			return hit;
		}

		internal override bool OverlapSphere(Vector3 c, float r)
		{
			for (int i = 0; i < triangleBounds.Length; i++)
				if (Geometry.Near(triangleBounds[i], c, r)
					&& (Geometry.ClosestOnTriangle(c, world[triangles[i * 3]], world[triangles[i * 3 + 1]], world[triangles[i * 3 + 2]]) - c).sqrMagnitude <= r * r)
					return true;
			return false;
		}

		internal override bool OverlapBox(Geometry.Convex box)
		{
			Bounds near = Geometry.BoundsOf(box.points);
			for (int i = 0; i < triangleBounds.Length; i++)
				if (Geometry.Near(triangleBounds[i], near)
					&& Geometry.Intersect(Geometry.Triangle(world[triangles[i * 3]], world[triangles[i * 3 + 1]], world[triangles[i * 3 + 2]]), box))
					return true;
			return false;
		}
	}

	// Queries and triggers pass wheels by: the wheel's ground contact is the vehicle scripts' own ray.
	public partial class WheelCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public float suspensionDistance { get; set; } = 0.3f;
	}

	public partial struct WheelHit
	{
		public Vector3 point { get; set; }
	}

	public partial struct RaycastHit
	{
		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			this.collider = collider;
			this.point = point;
			this.normal = normal;
			this.distance = distance;
		}

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; private set; }
		/// <summary>
		/// The collider's own transform even when a parent holds the rigidbody, unlike Unity, which
		/// gives the attached rigidbody's transform when there is one.
		/// </summary>
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public partial class PhysicMaterial : Object { }
}
