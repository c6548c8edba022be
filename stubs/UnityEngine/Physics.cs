// Stand-in for the engine's physics queries: rays against the enabled box colliders of active objects (axis-aligned, rotation ignored).
using System.Collections.Generic;

namespace UnityEngine {
	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction.normalized;
		}
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// Slab test of the ray against the box placed by the transform; the entry distance, or -1.
		internal float Hit(Ray ray) {
			Vector3 s = transform.lossyScale, c = transform.position + Vector3.Scale(center, s);
			float tMin = 0f, tMax = float.MaxValue;
			for (int i = 0; i < 3; i++) {
				float half = Mathf.Abs(size[i] * s[i]) / 2f, o = ray.origin[i] - c[i], d = ray.direction[i];
				if (d == 0) {
					if (o < -half || o > half) return -1f;
					continue;
				}
				float t1 = (-half - o) / d, t2 = (half - o) / d;
				tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
				tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
				if (tMin > tMax) return -1f;
			}
			// An origin inside the box gives 0 and counts as a hit, unlike Unity, whose raycasts
			// do not report a collider that the ray starts inside.
			return tMin;
		}
	}

	public static class Physics {
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) {
			var hits = new List<RaycastHit>();
			foreach (GameObject go in Player.objects.ToArray()) {
				if (!go.live) continue;
				foreach (BoxCollider b in go.GetComponents<BoxCollider>()) {
					float t = b.enabled ? b.Hit(ray) : -1f;
					// The normal is the reversed ray direction, unlike Unity, which reports the
					// normal of the surface that was hit.
					if (t >= 0 && t <= distance) hits.Add(new RaycastHit { collider = b, distance = t, point = ray.GetPoint(t), normal = -ray.direction });
				}
			}
			return hits.ToArray();
		}
	}
}
