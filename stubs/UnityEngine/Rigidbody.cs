// Stand-in for UnityEngine.Rigidbody, ConstantForce, Collision and ContactPoint (Unity 4): forces,
// velocities, drag and gravity integrated each fixed step; no collision response, no joints, no contacts.
// The centre of mass is the transform's position; the inertia is that of the attached colliders' bounds,
// alike about every axis.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Rigidbody : Component
	{
		Vector3 force, torque;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float mass { get; set; } = 1f;
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - transform.position); }
		public void AddForce(Vector3 force) { this.force += force; }

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			this.force += force;
			torque += Vector3.Cross(position - transform.position, force);
		}

		public void MoveRotation(Quaternion rot) { rotation = rot; }
		public void WakeUp() { }

		// The sweep of this body's solid box and sphere colliders: one hit per collider met (triggers
		// too), those overlapped at the start with distance 0.
		public RaycastHit[] SweepTestAll(Vector3 direction, float distance)
		{
			Vector3 d = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			Collider[] own = Array.FindAll(GetComponentsInChildren<Collider>(), c => c.enabled && !c.isTrigger && c.attachedRigidbody == this && c.Prepare());
			foreach (Collider other in Physics.Colliders(Physics.DefaultRaycastLayers))
			{
				if (other.attachedRigidbody == this) continue;
				float best = float.PositiveInfinity;
				foreach (Collider mine in own)
				{
					float t; Vector3 p, n;
					SphereCollider sphere = mine as SphereCollider;
					if (sphere != null && other.Cast(sphere.worldCenter, d, sphere.worldRadius, distance, out t, out p, out n))
						best = Math.Min(best, t);
					BoxCollider box = mine as BoxCollider;
					if (box == null) continue;
					// Tested where it stands and on, a step shorter than its thinnest half.
					Vector3 e = box.worldBounds.extents;
					int steps = Mathf.Clamp((int)Math.Ceiling(distance / Math.Max(Math.Min(e.x, Math.Min(e.y, e.z)), 0.01f)), 1, 32);
					for (int i = 0; i <= steps && distance * i / steps < best; i++)
						if (other.OverlapBox(box.WorldBox(d * (distance * i / steps)))) best = distance * i / steps;
				}
				if (best < float.PositiveInfinity) hits.Add(new RaycastHit(other, transform.position + d * best, -d, best));
			}
			return hits.ToArray();
		}

		// Called each fixed step: the forces added since, the ConstantForce and gravity, then drag.
		internal void Integrate(float step)
		{
			Vector3 f = force, spin = torque;
			force = torque = Vector3.zero;
			if (isKinematic) return;
			ConstantForce constant = GetComponent<ConstantForce>();
			if (constant != null && constant.enabled) f += constant.force;
			Vector3 a = f / mass + (useGravity ? Physics.gravity : Vector3.zero);
			velocity = Freeze((velocity + a * step) * Mathf.Clamp01(1f - drag * step), 2);
			Vector3 w = (angularVelocity + spin / (mass * InertiaPerMass()) * step) * Mathf.Clamp01(1f - angularDrag * step);
			// Unity's default maxAngularVelocity, 7 radians a second.
			angularVelocity = Freeze(w.magnitude > 7f ? w.normalized * 7f : w, 16);
			transform.position += velocity * step;
			float angle = angularVelocity.magnitude * step * Mathf.Rad2Deg;
			if (angle > 0f) transform.rotation = Quaternion.AngleAxis(angle, angularVelocity.normalized) * transform.rotation;
		}

		float InertiaPerMass()
		{
			Bounds all = new Bounds(transform.position, Vector3.zero);
			foreach (Collider c in GetComponentsInChildren<Collider>())
				if (c.attachedRigidbody == this && c.Prepare()) all.Encapsulate(c.worldBounds);
			Vector3 s = all.size;
			return Math.Max((s.x * s.x + s.y * s.y + s.z * s.z) / 18f, 0.01f);
		}

		// Zeroes the axes whose constraint bits (from firstBit on: x, y, z) are set.
		Vector3 Freeze(Vector3 v, int firstBit)
		{
			int c = (int)constraints;
			return new Vector3((c & firstBit) != 0 ? 0f : v.x, (c & firstBit * 2) != 0 ? 0f : v.y, (c & firstBit * 4) != 0 ? 0f : v.z);
		}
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
