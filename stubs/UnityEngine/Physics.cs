// Stand-in for the Unity engine: colliders, rigidbodies and physics queries, by signed distances to the collider shapes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public abstract class Collider : Component {
		public bool isTrigger;
		public bool enabled = true;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody> (); } }

		// Signed distance from a world point to the surface (negative inside)
		internal abstract float Distance (Vector3 p);
		// Points of the shape's core with their radius, for overlap tests
		internal abstract IEnumerable<(Vector3, float)> Core ();
		internal abstract Vector3 Centre { get; }
		internal abstract float Bound { get; }
		protected float MaxScale (bool y = true) {
			Vector3 s = transform.lossyScale;
			return Math.Max (Math.Abs (s.x), Math.Max (y ? Math.Abs (s.y) : 0, Math.Abs (s.z)));
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		float R { get { return radius * MaxScale (); } }
		internal override Vector3 Centre { get { return transform.TransformPoint (center); } }
		internal override float Bound { get { return R; } }
		internal override float Distance (Vector3 p) { return Vector3.Distance (p, Centre) - R; }
		internal override IEnumerable<(Vector3, float)> Core () { yield return (Centre, R); }
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		Vector3 Half { get { Vector3 s = transform.lossyScale; return new Vector3 (Math.Abs (s.x * size.x), Math.Abs (s.y * size.y), Math.Abs (s.z * size.z)) * 0.5f; } }
		internal override Vector3 Centre { get { return transform.TransformPoint (center); } }
		internal override float Bound { get { return Half.magnitude; } }
		internal override float Distance (Vector3 p) {
			Vector3 l = Quaternion.Inverse (transform.rotation) * (p - Centre), h = Half;
			Vector3 q = new Vector3 (Math.Abs (l.x) - h.x, Math.Abs (l.y) - h.y, Math.Abs (l.z) - h.z);
			Vector3 o = new Vector3 (Math.Max (q.x, 0), Math.Max (q.y, 0), Math.Max (q.z, 0));
			return o.magnitude + Math.Min (Math.Max (q.x, Math.Max (q.y, q.z)), 0);
		}
		internal override IEnumerable<(Vector3, float)> Core () {
			yield return (Centre, 0);
			Vector3 h = Vector3.Scale (size, new Vector3 (0.5f, 0.5f, 0.5f));
			for (int i = 0; i < 8; i++)
				yield return (transform.TransformPoint (center + new Vector3 ((i & 1) == 0 ? h.x : -h.x, (i & 2) == 0 ? h.y : -h.y, (i & 4) == 0 ? h.z : -h.z)), 0);
		}
	}

	public class CapsuleCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2;
		float R { get { return radius * MaxScale (false); } }
		Vector3 End (float sign) { return transform.TransformPoint (center + Vector3.up * sign * Math.Max (0, height * 0.5f - radius)); }
		internal override Vector3 Centre { get { return transform.TransformPoint (center); } }
		internal override float Bound { get { return Vector3.Distance (End (1), End (-1)) * 0.5f + R; } }
		internal override float Distance (Vector3 p) {
			Vector3 a = End (-1), ab = End (1) - a;
			float len = Vector3.Dot (ab, ab);
			float t = len < 1e-8f ? 0 : Mathf.Clamp01 (Vector3.Dot (p - a, ab) / len);
			return Vector3.Distance (p, a + ab * t) - R;
		}
		internal override IEnumerable<(Vector3, float)> Core () {
			Vector3 a = End (-1), b = End (1);
			for (int i = 0; i <= 4; i++) yield return (a + (b - a) * (i / 4f), R);
		}
	}

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		/// <summary>
		/// Unlike Unity, where the default force mode divides by the body's mass and takes effect
		/// at the next physics step, this changes velocity at once, as for a body of mass one.
		/// </summary>
		public void AddForce (Vector3 force) { velocity += force * Time.fixedDeltaTime; }
	}

	public struct RaycastHit {
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3 (0, -9.81f, 0);
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();

		static IEnumerable<Collider> Colliders (int mask) {
			return Engine.LiveComponents<Collider> ().Where (c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0);
		}

		static Vector3 Normal (Collider c, Vector3 p) {
			const float e = 1e-3f;
			return new Vector3 (c.Distance (p + new Vector3 (e, 0, 0)) - c.Distance (p - new Vector3 (e, 0, 0)),
				c.Distance (p + new Vector3 (0, e, 0)) - c.Distance (p - new Vector3 (0, e, 0)),
				c.Distance (p + new Vector3 (0, 0, e)) - c.Distance (p - new Vector3 (0, 0, e))).normalized;
		}

		// Sweeps a sphere of radius r along the ray; shapes it starts in are not hit, as in Unity
		static bool Cast (Vector3 origin, Vector3 dir, float r, out RaycastHit hit, float maxDistance, int mask) {
			hit = new RaycastHit ();
			dir = dir.normalized;
			float best = float.MaxValue;
			foreach (Collider c in Colliders (mask)) {
				Vector3 toC = c.Centre - origin;
				float along = Mathf.Clamp (Vector3.Dot (toC, dir), 0, maxDistance);
				if (Vector3.Distance (origin + dir * along, c.Centre) > c.Bound + r + 1e-3f || c.Distance (origin) <= r) continue;
				float t = 0;
				for (int i = 0; i < 300 && t <= maxDistance && t < best; i++) {
					Vector3 p = origin + dir * t;
					float d = c.Distance (p) - r;
					if (d < 1e-3f) {
						Vector3 n = Normal (c, p);
						best = t;
						hit = new RaycastHit { collider = c, distance = t, normal = n, point = p - n * c.Distance (p) };
						break;
					}
					t += d;
				}
			}
			return hit.collider != null;
		}

		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			return Cast (ray.origin, ray.direction, 0, out hitInfo, maxDistance, layerMask);
		}
		public static bool SphereCast (Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			return Cast (ray.origin, ray.direction, radius, out hitInfo, maxDistance, layerMask);
		}
		public static bool CapsuleCast (Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit ();
			// Unity sweeps the whole capsule shape, while this stub casts five spheres from points
			// evenly spaced between point1 and point2 and keeps the nearest of their hits.
			for (int i = 0; i <= 4; i++) {
				if (Cast (point1 + (point2 - point1) * (i / 4f), direction, radius, out RaycastHit h, maxDistance, layerMask)
					&& (hitInfo.collider == null || h.distance < hitInfo.distance)) hitInfo = h;
			}
			return hitInfo.collider != null;
		}
		public static Collider[] OverlapSphere (Vector3 position, float radius, int layerMask) {
			return Colliders (layerMask).Where (c => c.Distance (position) < radius).ToArray ();
		}

		static bool Overlap (Collider a, Collider b) {
			return a.Core ().Any (p => b.Distance (p.Item1) < p.Item2) || b.Core ().Any (p => a.Distance (p.Item1) < p.Item2);
		}

		// One fixed step: rigidbodies move by their velocity, OnTriggerEnter for new overlaps
		internal static void Step () {
			// Unlike Unity, there is no collision response, so bodies pass through solid
			// colliders, and the constraints take no part in the step.
			foreach (Rigidbody rb in Engine.LiveComponents<Rigidbody> ()) {
				if (rb.isKinematic) continue;
				if (rb.useGravity) rb.velocity += gravity * Time.fixedDeltaTime;
				rb.transform.position += rb.velocity * Time.fixedDeltaTime;
			}
			List<Collider> all = Engine.LiveComponents<Collider> ().Where (c => c.enabled).ToList ();
			var now = new HashSet<(Collider, Collider)> ();
			foreach (Collider a in all) {
				Rigidbody rb = a.attachedRigidbody;
				if (rb == null) continue;
				foreach (Collider b in all) {
					if (!b.isTrigger || b == a || b.attachedRigidbody == rb || !Overlap (a, b)) continue;
					now.Add ((a, b));
					if (touching.Contains ((a, b))) continue;
					// Unity also sends OnTriggerStay and OnTriggerExit, but this stub sends
					// neither, and a pair that stops overlapping drops out of touching, so it can
					// enter again later.
					Engine.Send (rb.gameObject, "OnTriggerEnter", b);
					Engine.Send (b.gameObject, "OnTriggerEnter", a);
				}
			}
			touching = now;
		}
	}
}
