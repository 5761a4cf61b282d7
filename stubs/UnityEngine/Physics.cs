// Stand-in for UnityEngine physics: rays and sphere sweeps really tested against the enabled colliders of active scene objects; bodies keep their values.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	/// <summary>
	/// Carries only point, distance and collider. There is no normal and no rigidbody, unlike
	/// Unity's RaycastHit; Sweep works out a normal but does not keep it.
	/// </summary>
	public struct RaycastHit
	{
		Vector3 m_Point;
		float m_Distance;
		Collider m_Collider;

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Collider collider { get { return m_Collider; } }
		/// <summary>
		/// Always the collider's own transform. Unity gives the transform of the attached Rigidbody
		/// when there is one.
		/// </summary>
		public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }

		internal RaycastHit(Collider collider, Vector3 point, float distance)
		{
			m_Collider = collider;
			m_Point = point;
			m_Distance = distance;
		}
	}

	public class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(origin, direction, 0f, out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(ray.origin, ray.direction, 0f, out hitInfo, distance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layermask)
		{
			return CastAll(origin, direction, 0f, distance, layermask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			Vector3 dir = end - start;
			return Cast(start, dir, 0f, out hitInfo, dir.magnitude, layerMask);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(origin, direction, radius, out hitInfo, distance, layerMask);
		}

		static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit hit in Sweep(origin, direction, radius, distance, layerMask))
			{
				if (!found || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		static RaycastHit[] CastAll(Vector3 origin, Vector3 direction, float radius, float distance, int layerMask)
		{
			return Sweep(origin, direction, radius, distance, layerMask).ToArray();
		}

		// hits in the order the scene lists its colliders (like PhysX, not sorted by distance)
		static List<RaycastHit> Sweep(Vector3 origin, Vector3 direction, float radius, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (direction.sqrMagnitude < 1E-12f)
				return hits;
			Vector3 dir = direction.normalized;
			Object[] colliders = Object.FindObjectsOfType(typeof(Collider));
			foreach (Object o in colliders)
			{
				Collider c = o as Collider;
				if (c == null || !c.enabled || !c.gameObject.activeInHierarchy)
					continue;
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				float t;
				Vector3 normal;
				if (!c.SweepTest(origin, dir, radius, out t, out normal))
					continue;
				if (t > distance)
					continue;
				Vector3 point = origin + dir * t - normal * radius;
				hits.Add(new RaycastHit(c, point, t));
			}
			return hits;
		}

		// ray against a sphere; no hit when the ray starts inside (as PhysX)
		internal static bool RaySphere(Vector3 origin, Vector3 dir, Vector3 center, float radius, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			Vector3 oc = origin - center;
			float c = Vector3.Dot(oc, oc) - radius * radius;
			if (c <= 0f)
				return false;
			float b = Vector3.Dot(oc, dir);
			if (b > 0f)
				return false;
			float disc = b * b - c;
			if (disc < 0f)
				return false;
			t = -b - Mathf.Sqrt(disc);
			normal = (origin + dir * t - center).normalized;
			return true;
		}

		// ray against a capsule (segment a-b swept by radius); no hit when the ray starts inside
		internal static bool RayCapsule(Vector3 origin, Vector3 dir, Vector3 a, Vector3 b, float radius, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			Vector3 ba = b - a;
			Vector3 oa = origin - a;
			float baba = Vector3.Dot(ba, ba);
			if (baba < 1E-10f)
				return RaySphere(origin, dir, a, radius, out t, out normal);
			float s = Mathf.Clamp01(Vector3.Dot(oa, ba) / baba);
			if ((oa - ba * s).sqrMagnitude <= radius * radius)
				return false;
			float bard = Vector3.Dot(ba, dir);
			float baoa = Vector3.Dot(ba, oa);
			float rdoa = Vector3.Dot(dir, oa);
			float oaoa = Vector3.Dot(oa, oa);
			float qa = baba - bard * bard;
			float qb = baba * rdoa - baoa * bard;
			float qc = baba * oaoa - baoa * baoa - radius * radius * baba;
			float best = float.PositiveInfinity;
			Vector3 bestNormal = Vector3.zero;
			if (qa > 1E-10f)
			{
				float h = qb * qb - qa * qc;
				if (h >= 0f)
				{
					float tc = (-qb - Mathf.Sqrt(h)) / qa;
					float y = baoa + tc * bard;
					if (tc >= 0f && y > 0f && y < baba)
					{
						best = tc;
						Vector3 p = origin + dir * tc;
						bestNormal = (p - (a + ba * (y / baba))).normalized;
					}
				}
			}
			float ts;
			Vector3 ns;
			if (RaySphere(origin, dir, a, radius, out ts, out ns) && ts < best)
			{
				best = ts;
				bestNormal = ns;
			}
			if (RaySphere(origin, dir, b, radius, out ts, out ns) && ts < best)
			{
				best = ts;
				bestNormal = ns;
			}
			if (float.IsPositiveInfinity(best))
				return false;
			t = best;
			normal = bestNormal;
			return true;
		}
	}

	public class Collider : Component
	{
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger;

		// distance along the normalised dir at which a sphere of the given radius (0 for a ray) first touches this collider
		internal virtual bool SweepTest(Vector3 origin, Vector3 dir, float radius, out float t, out Vector3 normal)
		{
			// A collider type that doesn't override this is never hit by any ray or sweep here,
			// where Unity tests every collider shape.
			t = 0f;
			normal = Vector3.zero;
			return false;
		}

		internal bool BoxSweep(Vector3 center, Vector3 size, Vector3 origin, Vector3 dir, float radius, out float t, out Vector3 normal)
		{
			Vector3 localOrigin = transform.InverseTransformPoint(origin);
			Vector3 localDir = transform.InverseTransformPoint(origin + dir) - localOrigin;
			Vector3 scale = transform.lossyScale;
			// A sphere sweep is done as a ray against the box grown by the radius on every face,
			// so its edges and corners stay square. Unity's sphere cast sees them rounded, so near
			// them this can report a hit, or an earlier one, that Unity would not.
			Vector3 pad = new Vector3(radius / Mathf.Max(Mathf.Abs(scale.x), 1E-06f), radius / Mathf.Max(Mathf.Abs(scale.y), 1E-06f), radius / Mathf.Max(Mathf.Abs(scale.z), 1E-06f));
			Vector3 half = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)) * 0.5f + pad;
			Vector3 localNormal;
			normal = Vector3.zero;
			if (!Bounds.IntersectSlabs(localOrigin, localDir, center - half, center + half, out t, out localNormal))
				return false;
			if (t <= 0f)
				return false;
			normal = (transform.rotation * new Vector3(localNormal.x * Mathf.Sign(scale.x), localNormal.y * Mathf.Sign(scale.y), localNormal.z * Mathf.Sign(scale.z))).normalized;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool SweepTest(Vector3 origin, Vector3 dir, float radius, out float t, out Vector3 normal)
		{
			return BoxSweep(center, size, origin, dir, radius, out t, out normal);
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			// Velocity changes at once, by what one fixed step would add for Force and
			// Acceleration. Unity gathers added forces and applies them in the next physics step,
			// so its velocity doesn't change until then.
			switch (mode)
			{
				case ForceMode.Force:
					velocity += force * (Time.fixedDeltaTime / mass);
					break;
				case ForceMode.Acceleration:
					velocity += force * Time.fixedDeltaTime;
					break;
				case ForceMode.Impulse:
					velocity += force / mass;
					break;
				case ForceMode.VelocityChange:
					velocity += force;
					break;
			}
		}
	}

	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;
		public Vector3 center = Vector3.zero;

		internal override bool SweepTest(Vector3 origin, Vector3 dir, float castRadius, out float t, out Vector3 normal)
		{
			Vector3 c = transform.TransformPoint(center);
			float half = Mathf.Max(0f, height * 0.5f - radius);
			return Physics.RayCapsule(origin, dir, c - Vector3.up * half, c + Vector3.up * half, radius + castRadius, out t, out normal);
		}
	}
}
