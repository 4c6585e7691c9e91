// Stand-in for the Unity engine: plain 2D physics with no gravity and no push between bodies, only the moves,
// overlaps, messages and casts that the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	// Each shape is a box of halfSize grown by rounding: a circle is a point grown by its radius.
	public class Collider2D : Component {
		public Vector2 offset;
		public bool isTrigger;
		internal Vector2 center => transform.TransformPoint(offset);
		internal virtual Vector2 halfSize => Vector2.zero;
		internal virtual float rounding => 0;
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
		internal override float rounding => radius;
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
		internal override Vector2 halfSize => size * 0.5f;
	}

	public enum ForceMode2D { Impulse }

	// Every body has a mass of 1.
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		internal Vector2? target;
		public void MovePosition(Vector2 position) => target = position;
		public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force;
	}

	public class Collision2D {
		public Transform transform;
	}

	public struct RaycastHit2D {
		public Collider2D collider;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class LayerMask {
		// A host adds the user layers from 8 on.
		public static readonly string[] layers = new[] { "Default", null, "Ignore Raycast" }.Concat(new string[29]).ToArray();
		public static int NameToLayer(string name) => Array.IndexOf(layers, name);
		public static int GetMask(params string[] names) => names.Sum(n => 1 << NameToLayer(n));
	}

	public static class Physics2D {
		public const int DefaultRaycastLayers = ~(1 << 2);
		static HashSet<(Collider2D, Collider2D)> ignored = new(), touching = new();
		static HashSet<(int, int)> ignoredLayers = new();

		public static void IgnoreCollision(Collider2D a, Collider2D b) => ignored.UnionWith(new[] { (a, b), (b, a) });
		public static void IgnoreLayerCollision(int a, int b) => ignoredLayers.UnionWith(new[] { (a, b), (b, a) });

		internal static void Clear() {
			ignored.Clear();
			touching.Clear();
		}

		// Moves the bodies, finds every overlap, then sends the step's messages.
		internal static void Step() {
			foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>()) {
				Vector3 p = rb.transform.position;
				Vector2 to = rb.target ?? (Vector2)p + rb.velocity * Time.deltaTime;
				rb.transform.position = new Vector3(to.x, to.y, p.z);
				rb.target = null;
			}
			Collider2D[] all = Object.FindObjectsOfType<Collider2D>();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for(int i = 0; i < all.Length; i++) {
				for(int j = i + 1; j < all.Length; j++) {
					Collider2D a = all[i], b = all[j];
					if(a.gameObject != b.gameObject && Overlap(a.center - b.center, a.halfSize + b.halfSize, a.rounding + b.rounding)
						&& (a.isTrigger || b.isTrigger || !ignored.Contains((a, b)) && !ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer)))) now.Add((a, b));
				}
			}
			foreach (var (a, b) in now) {
				if(a.isTrigger || b.isTrigger) Tell(a, b, "OnTriggerStay2D");
				else if(!touching.Contains((a, b)) && (a.GetComponent<Rigidbody2D>() ?? b.GetComponent<Rigidbody2D>()) != null) {
					foreach (var (x, y) in new[] { (a, b), (b, a) }) x.gameObject.Send("OnCollisionEnter2D", new Collision2D { transform = y.transform });
				}
			}
			foreach (var (a, b) in touching.Except(now)) Tell(a, b, "OnTriggerExit2D");
			touching = now;
		}

		static void Tell(Collider2D a, Collider2D b, string message) {
			if(a.isTrigger) a.gameObject.Send(message, b);
			if(b.isTrigger) b.gameObject.Send(message, a);
		}

		// Shapes that only touch do not overlap.
		// d is the distance between the centres, h the sum of the half sizes and r of the roundings.
		static bool Overlap(Vector2 d, Vector2 h, float r) {
			float x = MathF.Abs(d.x) - h.x, y = MathF.Abs(d.y) - h.y;
			return r > 0 ? new Vector2(MathF.Max(x, 0), MathF.Max(y, 0)).magnitude < r : x < 0 && y < 0;
		}

		// The first collider along the segment, sampled every 0.02 units, leaving out those that it starts inside.
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) {
			var all = Object.FindObjectsOfType<Collider2D>().Where(c => (layerMask >> c.gameObject.layer & 1) == 1)
				.Select(c => (c, center: c.center)).Where(x => !Overlap(x.center - start, x.c.halfSize, x.c.rounding)).ToArray();
			float step = 0.02f / Vector2.Distance(start, end);
			for(float t = 0; t <= 1; t += step) {
				var hit = all.FirstOrDefault(x => Overlap(x.center - (start + (end - start) * t), x.c.halfSize, x.c.rounding));
				if(hit.c != null) return new RaycastHit2D { collider = hit.c };
			}
			return new RaycastHit2D();
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Linecast(origin, origin + direction.normalized * distance);
	}
}
