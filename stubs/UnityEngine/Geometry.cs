// Stand-in helper for UnityEngine's physics queries: ray, sphere and box tests against boxes, spheres
// and triangles, with bounds checks first.
using System;

namespace UnityEngine
{
	internal static class Geometry
	{
		// A convex piece (a box or a triangle) for the separating-axis test.
		internal class Convex
		{
			internal readonly Vector3[] points, faces, edges;

			internal Convex(Vector3[] points, Vector3[] faces, Vector3[] edges)
			{
				this.points = points; this.faces = faces; this.edges = edges;
			}

			// For a box: the point nearest c is its centre plus the clamped parts along its axes.
			internal bool OverlapSphere(Vector3 c, float r)
			{
				Vector3 centre = (points[0] + points[7]) * 0.5f, q = centre;
				foreach (Vector3 e in edges)
				{
					Vector3 u = e.normalized;
					float half = Math.Abs(Vector3.Dot(points[0] - centre, u));
					q += u * Mathf.Clamp(Vector3.Dot(c - centre, u), -half, half);
				}
				return (q - c).sqrMagnitude <= r * r;
			}
		}

		internal static Convex Triangle(Vector3 a, Vector3 b, Vector3 c)
		{
			return new Convex(new[] { a, b, c }, new[] { Vector3.Cross(b - a, c - a) }, new[] { b - a, c - b, a - c });
		}

		internal static bool Intersect(Convex a, Convex b)
		{
			foreach (Vector3 axis in a.faces) if (Separated(axis, a, b)) return false;
			foreach (Vector3 axis in b.faces) if (Separated(axis, a, b)) return false;
			foreach (Vector3 ea in a.edges)
				foreach (Vector3 eb in b.edges)
					if (Separated(Vector3.Cross(ea, eb), a, b)) return false;
			return true;
		}

		static bool Separated(Vector3 axis, Convex a, Convex b)
		{
			if (axis.sqrMagnitude < 1e-12f) return false;
			float amin, amax, bmin, bmax;
			Project(axis, a.points, out amin, out amax);
			Project(axis, b.points, out bmin, out bmax);
			return amax < bmin || bmax < amin;
		}

		static void Project(Vector3 axis, Vector3[] points, out float min, out float max)
		{
			min = float.PositiveInfinity; max = float.NegativeInfinity;
			foreach (Vector3 p in points)
			{
				float v = Vector3.Dot(axis, p);
				min = Math.Min(min, v); max = Math.Max(max, v);
			}
		}

		internal static Bounds BoundsOf(Vector3[] points)
		{
			if (points.Length == 0) return new Bounds();
			Bounds b = new Bounds(points[0], Vector3.zero);
			foreach (Vector3 p in points) b.Encapsulate(p);
			return b;
		}

		internal static bool Near(Bounds a, Bounds b)
		{
			Vector3 d = a.center - b.center, e = a.extents + b.extents;
			return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y && Math.Abs(d.z) <= e.z;
		}

		internal static bool Near(Bounds a, Vector3 c, float r)
		{
			return Near(a, new Bounds(c, Vector3.one * r * 2f));
		}

		internal static bool Same(Matrix4x4 a, Matrix4x4 b)
		{
			for (int i = 0; i < 16; i++) if (a[i] != b[i]) return false;
			return true;
		}

		// Where the ray o + t d (t in 0..maxT) runs through the box, if it does.
		internal static bool Clip(Bounds box, Vector3 o, Vector3 d, float maxT, out float t0, out float t1)
		{
			Vector3 min = box.min, max = box.max;
			t0 = 0f; t1 = maxT;
			return Slab(o.x, d.x, min.x, max.x, ref t0, ref t1) && Slab(o.y, d.y, min.y, max.y, ref t0, ref t1)
				&& Slab(o.z, d.z, min.z, max.z, ref t0, ref t1);
		}

		static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
		{
			if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
			float a = (min - o) / d, b = (max - o) / d;
			t0 = Math.Max(t0, Math.Min(a, b));
			t1 = Math.Min(t1, Math.Max(a, b));
			return t0 <= t1;
		}

		// Whether a sphere of radius r moved along the ray can reach into the box.
		internal static bool Crosses(Bounds box, Vector3 o, Vector3 d, float r, float maxT)
		{
			float t0, t1;
			box.Expand(Vector3.one * r * 2f);
			return Clip(box, o, d, maxT, out t0, out t1);
		}

		// A sphere moved along the ray against a convex shape given by its closest point: each step
		// goes as far as the gap allows, which can not pass through the shape.
		internal static bool Advance(Func<Vector3, Vector3> closest, Bounds bounds, Vector3 o, Vector3 d, float r, float maxT,
			out float t, out Vector3 point, out Vector3 normal)
		{
			point = normal = Vector3.zero;
			float end;
			bounds.Expand(Vector3.one * r * 2f);
			if (!Clip(bounds, o, d, maxT, out t, out end)) return false;
			for (int i = 0; i < 64 && t <= end; i++)
			{
				Vector3 c = o + d * t;
				point = closest(c);
				float gap = (c - point).magnitude - r;
				if (gap <= 1e-3f)
				{
					normal = (c - point).sqrMagnitude > 0f ? (c - point).normalized : -d;
					return true;
				}
				t += gap;
			}
			return false;
		}

		// Möller-Trumbore, both faces.
		internal static bool RayTriangle(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c, float maxT,
			out float t, out Vector3 point, out Vector3 normal)
		{
			t = 0f; point = normal = Vector3.zero;
			Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(d, e2);
			float det = Vector3.Dot(e1, p);
			if (Math.Abs(det) < 1e-12f) return false;
			Vector3 s = o - a;
			float u = Vector3.Dot(s, p) / det;
			if (u < 0f || u > 1f) return false;
			Vector3 q = Vector3.Cross(s, e1);
			float v = Vector3.Dot(d, q) / det;
			if (v < 0f || u + v > 1f) return false;
			t = Vector3.Dot(e2, q) / det;
			if (t < 0f || t > maxT) return false;
			point = o + d * t;
			normal = Vector3.Cross(e1, e2).normalized;
			if (Vector3.Dot(normal, d) > 0f) normal = -normal;
			return true;
		}

		// The point of triangle abc nearest to p (by its regions: vertices, edges, face).
		internal static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 ab = b - a, ac = c - a, ap = p - a;
			float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
			if (d1 <= 0f && d2 <= 0f) return a;
			Vector3 bp = p - b;
			float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
			if (d3 >= 0f && d4 <= d3) return b;
			float vc = d1 * d4 - d3 * d2;
			if (vc <= 0f && d1 >= 0f && d3 <= 0f) return a + ab * (d1 / (d1 - d3));
			Vector3 cp = p - c;
			float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
			if (d6 >= 0f && d5 <= d6) return c;
			float vb = d5 * d2 - d1 * d6;
			if (vb <= 0f && d2 >= 0f && d6 <= 0f) return a + ac * (d2 / (d2 - d6));
			float va = d3 * d6 - d5 * d4;
			if (va <= 0f && d4 - d3 >= 0f && d5 - d6 >= 0f) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
			float denom = 1f / (va + vb + vc);
			return a + ab * (vb * denom) + ac * (vc * denom);
		}
	}
}
