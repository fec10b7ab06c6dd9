// Plain stand-in for the Unity engine (not Unity itself): plain 2D physics. Every enabled
// BoxCollider2D is an axis-aligned box; bodies are not moved, only overlaps are reported.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Collider2D : Behaviour {
		public bool isTrigger;
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
		public Vector2 offset;

		// The offset turns with the transform; the box itself stays on the axes.
		internal Rect box {
			get {
				Vector3 c = transform.position + transform.rotation * (Vector3)offset;
				return new Rect(c.x - size.x / 2, c.y - size.y / 2, size.x, size.y);
			}
		}
	}

	public enum CollisionDetectionMode2D { Discrete, Continuous }

	public class Rigidbody2D : Component {
		public bool fixedAngle;
		public bool isKinematic;
		public float gravityScale = 1;
		public CollisionDetectionMode2D collisionDetectionMode;
	}

	public struct ContactPoint2D {
		public Vector2 point;
		public Vector2 normal;
	}

	public class Collision2D {
		public Transform transform;
		public ContactPoint2D[] contacts;
	}

	public static class Physics2D {
		const float Hair = 0.001f;
		internal static readonly HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();

		public static Collider2D OverlapPoint(Vector2 point) {
			foreach(BoxCollider2D c in Boxes()) {
				Rect r = c.box;
				if(point.x >= r.x && point.x <= r.x + r.width && point.y >= r.y && point.y <= r.y + r.height) return c;
			}
			return null;
		}

		static List<BoxCollider2D> Boxes() {
			return Engine.scene.SelectMany(go => go.components).OfType<BoxCollider2D>().Where(c => c.enabled).ToList();
		}

		// After each fixed step: each pair of boxes on different objects, one of them with a
		// Rigidbody2D, that overlaps now and did not at the last step is told to both objects.
		internal static void Step() {
			List<BoxCollider2D> boxes = Boxes();
			var now = new List<Tuple<Collider2D, Collider2D>>();
			var hits = new List<Action>();
			for(int i = 0; i < boxes.Count; i++) {
				for(int j = i + 1; j < boxes.Count; j++) {
					BoxCollider2D a = boxes[i], b = boxes[j];
					if(a.gameObject == b.gameObject || (a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null)) continue;
					Rect p = a.box, q = b.box;
					float x0 = Math.Max(p.x, q.x), x1 = Math.Min(p.x + p.width, q.x + q.width);
					float y0 = Math.Max(p.y, q.y), y1 = Math.Min(p.y + p.height, q.y + q.height);
					if(x1 - x0 <= Hair || y1 - y0 <= Hair) continue;
					var pair = Tuple.Create<Collider2D, Collider2D>(a, b);
					now.Add(pair);
					if(touching.Contains(pair)) continue;
					if(a.isTrigger || b.isTrigger) {
						hits.Add(() => { Tell(a, "OnTriggerEnter2D", b); Tell(b, "OnTriggerEnter2D", a); });
					} else {
						Collision2D toA = Hit(a, b, x0, x1, y0, y1), toB = Hit(b, a, x0, x1, y0, y1);
						hits.Add(() => { Tell(a, "OnCollisionEnter2D", toA); Tell(b, "OnCollisionEnter2D", toB); });
					}
				}
			}
			touching.Clear();
			touching.UnionWith(now);
			foreach(Action hit in hits) hit();
		}

		// Two contact points at the ends of the overlap along the touching edge; the normal lies
		// along the axis of least penetration and points at the receiving box.
		static Collision2D Hit(BoxCollider2D self, BoxCollider2D other, float x0, float x1, float y0, float y1) {
			Rect s = self.box, o = other.box;
			var first = new ContactPoint2D();
			var second = new ContactPoint2D();
			if(x1 - x0 < y1 - y0) {
				first.normal = second.normal = new Vector2(s.x < o.x ? -1 : 1, 0);
				first.point = new Vector2((x0 + x1) / 2, y0);
				second.point = new Vector2((x0 + x1) / 2, y1);
			} else {
				first.normal = second.normal = new Vector2(0, s.y < o.y ? -1 : 1);
				first.point = new Vector2(x0, (y0 + y1) / 2);
				second.point = new Vector2(x1, (y0 + y1) / 2);
			}
			return new Collision2D { transform = other.transform, contacts = new[] { first, second } };
		}

		// Collision and trigger messages reach disabled behaviours too.
		static void Tell(Collider2D to, string message, object argument) {
			foreach(MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Send(b, message, argument);
		}
	}
}
