// Stand-in for Unity's 2D physics (UnityEngine): circle and box colliders (a polygon counts as its box, rotation
// ignored), Rigidbody2D stepped with gravity and velocity, contacts sending OnTriggerEnter2D / OnCollisionEnter2D,
// a body pushed out of solid colliders, OverlapCircle and Raycast by layer mask, IgnoreCollision. Plain own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Ground", "Player", "Enemy", "Boss", "Slippery", "Spikes", "SpikeBall", "Poles", "Chain" };
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
		/// <summary>
		/// A name that NameToLayer cannot find gives -1, and 1 &lt;&lt; -1 sets bit 31 here, while
		/// Unity's GetMask skips unknown names.
		/// </summary>
		public static int GetMask(params string[] layers) { return layers.Aggregate(0, (m, n) => m | 1 << NameToLayer(n)); }
	}

	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float gravityScale = 1f;
		public bool isKinematic;
		public float mass = 1f;
		public float drag, angularDrag = 0.05f;
		public bool fixedAngle, freezeRotation;
		public bool simulated = true;
		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public float rotation { get { return transform.eulerAngles.z; } set { transform.eulerAngles = new Vector3(0, 0, value); } }
		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
		}
		public void AddTorque(float torque) { AddTorque(torque, ForceMode2D.Force); }
		/// <summary>
		/// Divides the torque by mass, whereas Unity divides it by the body's rotational inertia.
		/// </summary>
		public void AddTorque(float torque, ForceMode2D mode) { angularVelocity += torque / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime) * Mathf.Rad2Deg; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		internal Vector2 Center { get { return transform.TransformPoint(offset); } }
		internal virtual Vector2 HalfSize { get { return Vector2.zero; } }
		internal virtual bool IsCircle { get { return false; } }
		internal float Radius { get { return HalfSize.x; } }
		public Bounds bounds { get { return new Bounds(Center, (Vector3)(HalfSize * 2f)); } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override bool IsCircle { get { return true; } }
		internal override Vector2 HalfSize
		{
			get { Vector3 s = transform.lossyScale; float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); return new Vector2(r, r); }
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Vector2 HalfSize
		{
			get { Vector3 s = transform.lossyScale; return new Vector2(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y)) / 2f; }
		}
	}

	public class PolygonCollider2D : BoxCollider2D
	{
		Vector2[] pathPoints = new Vector2[0];
		public Vector2[] points
		{
			get { return pathPoints; }
			// Setting points here also replaces size and offset with the points' bounding box,
			// while in Unity offset is kept apart from the points.
			set
			{
				pathPoints = value;
				if (value.Length == 0) return;
				float x0 = value.Min(p => p.x), x1 = value.Max(p => p.x), y0 = value.Min(p => p.y), y1 = value.Max(p => p.y);
				size = new Vector2(x1 - x0, y1 - y0); offset = new Vector2((x0 + x1) / 2, (y0 + y1) / 2);
			}
		}
	}

	public class Collider : Component { public bool isTrigger; }

	public struct ContactPoint2D
	{
		public Vector2 point, normal;
		public Collider2D collider, otherCollider;
	}

	public class Collision2D
	{
		public Collider2D collider, otherCollider;
		public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public ContactPoint2D[] contacts;
		public Vector2 relativeVelocity;
		public bool enabled = true;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point, normal;
		public float distance, fraction;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		public const int DefaultRaycastLayers = ~(1 << 2);
		internal const float contactSlop = 0.01f;
		static HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		internal static void Reset() { ignored.Clear(); touching.Clear(); gravity = new Vector2(0, -9.81f); }

		static IEnumerable<Collider2D> All()
		{
			return Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider2D>()
				.Where(c => c.enabled && !c.destroyed).ToList();
		}

		public static void IgnoreCollision(Collider2D a, Collider2D b) { IgnoreCollision(a, b, true); }
		public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore)
		{
			if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); } else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
		}
		public static bool GetIgnoreCollision(Collider2D a, Collider2D b) { return ignored.Contains((a, b)); }

		// Separation of two colliders: depth > 0 when they overlap; normal points from b towards a.
		internal static (float depth, Vector2 normal) Separation(Collider2D a, Collider2D b)
		{
			Vector2 ca = a.Center, cb = b.Center, ha = a.HalfSize, hb = b.HalfSize;
			if (a.IsCircle && b.IsCircle)
			{
				Vector2 d = ca - cb; float m = d.magnitude;
				return (ha.x + hb.x - m, m > 1e-6f ? d / m : Vector2.up);
			}
			if (a.IsCircle || b.IsCircle)
			{
				bool circleA = a.IsCircle;
				Vector2 cc = circleA ? ca : cb, bc = circleA ? cb : ca, bh = circleA ? hb : ha;
				float r = circleA ? ha.x : hb.x;
				Vector2 local = cc - bc;
				Vector2 closest = new Vector2(Mathf.Clamp(local.x, -bh.x, bh.x), Mathf.Clamp(local.y, -bh.y, bh.y));
				Vector2 n; float depth;
				if (closest == local)
				{
					float dx = bh.x - Mathf.Abs(local.x), dy = bh.y - Mathf.Abs(local.y);
					n = dx < dy ? new Vector2(Mathf.Sign(local.x), 0) : new Vector2(0, Mathf.Sign(local.y));
					depth = r + Mathf.Min(dx, dy);
				}
				else
				{
					Vector2 d = local - closest; float m = d.magnitude;
					n = d / m; depth = r - m;
				}
				return (depth, circleA ? n : -n);
			}
			Vector2 delta = ca - cb;
			float ox = ha.x + hb.x - Mathf.Abs(delta.x), oy = ha.y + hb.y - Mathf.Abs(delta.y);
			return ox < oy ? (ox, new Vector2(Mathf.Sign(delta.x), 0)) : (oy, new Vector2(0, Mathf.Sign(delta.y)));
		}

		internal static bool Overlaps(Collider2D c, Vector2 point, float radius)
		{
			Vector2 d = point - c.Center, h = c.HalfSize;
			if (c.IsCircle) return d.magnitude <= h.x + radius;
			Vector2 closest = new Vector2(Mathf.Clamp(d.x, -h.x, h.x), Mathf.Clamp(d.y, -h.y, h.y));
			return (d - closest).magnitude <= radius;
		}

		static bool InMask(Collider2D c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }

		public static Collider2D OverlapCircle(Vector2 point, float radius) { return OverlapCircle(point, radius, DefaultRaycastLayers); }
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
		{
			return All().FirstOrDefault(c => InMask(c, layerMask) && Overlaps(c, point, radius));
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			Vector2 dir = direction.normalized;
			RaycastHit2D best = new RaycastHit2D();
			float bestT = distance;
			foreach (Collider2D c in All().Where(c => InMask(c, layerMask)))
			{
				float t; Vector2 n;
				if (Cast(c, origin, dir, out t, out n) && t <= bestT)
				{
					bestT = t;
					best = new RaycastHit2D { collider = c, point = origin + dir * t, normal = n, distance = t,
						fraction = float.IsInfinity(distance) ? 0 : t / Mathf.Max(distance, 1e-6f) };
				}
			}
			return best;
		}

		// Ray against a circle or an axis-aligned box; a ray starting inside hits at 0.
		static bool Cast(Collider2D c, Vector2 o, Vector2 d, out float t, out Vector2 n)
		{
			Vector2 center = c.Center, h = c.HalfSize, rel = o - center;
			t = 0; n = -d;
			if (Overlaps(c, o, 0f)) return true;
			if (c.IsCircle)
			{
				float b = Vector2.Dot(rel, d), q = rel.sqrMagnitude - h.x * h.x, disc = b * b - q;
				if (disc < 0) return false;
				t = -b - Mathf.Sqrt(disc);
				n = (rel + d * t).normalized;
				return t >= 0;
			}
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; Vector2 normal = Vector2.zero;
			for (int axis = 0; axis < 2; axis++)
			{
				float ro = axis == 0 ? rel.x : rel.y, rd = axis == 0 ? d.x : d.y, he = axis == 0 ? h.x : h.y;
				if (Mathf.Abs(rd) < 1e-8f) { if (Mathf.Abs(ro) > he) return false; continue; }
				float t1 = (-he - ro) / rd, t2 = (he - ro) / rd;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; normal = axis == 0 ? new Vector2(-Mathf.Sign(rd), 0) : new Vector2(0, -Mathf.Sign(rd)); }
				tmax = Mathf.Min(tmax, t2);
			}
			if (tmin > tmax || tmin < 0) return false;
			t = tmin; n = normal;
			return true;
		}

		/// <summary>One fixed step: move bodies, push them out of solid colliders, send new contacts.</summary>
		internal static void Simulate(float dt)
		{
			List<Collider2D> colliders = All().ToList();
			foreach (Rigidbody2D body in Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody2D>().ToList())
			{
				if (body.isKinematic || !body.simulated) continue;
				body.velocity += gravity * body.gravityScale * dt;
				if (body.drag > 0) body.velocity *= 1f / (1f + body.drag * dt);
				body.transform.position += (Vector3)(body.velocity * dt);
				if (!body.fixedAngle && !body.freezeRotation && body.angularVelocity != 0) body.transform.Rotate(0, 0, body.angularVelocity * dt);
				foreach (Collider2D own in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == body))
					foreach (Collider2D other in colliders)
					{
						if (other.isTrigger || other.attachedRigidbody == body || ignored.Contains((own, other))) continue;
						var s = Separation(own, other);
						if (s.depth <= 0) continue;
						Rigidbody2D otherBody = other.attachedRigidbody;
						float share = otherBody == null || otherBody.isKinematic ? 1f : 0.5f;
						// Overlap is resolved only by moving the body and removing its velocity
						// into the normal, with none of the friction or bounciness that Unity
						// applies from physics materials.
						body.transform.position += (Vector3)(s.normal * s.depth * share);
						float into = Vector2.Dot(body.velocity, s.normal);
						if (into < 0) body.velocity -= s.normal * into;
					}
			}
			// Only enter messages are sent here, unlike Unity, which also sends OnTriggerStay2D,
			// OnTriggerExit2D, OnCollisionStay2D and OnCollisionExit2D.
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb || ignored.Contains((a, b))) continue;
					if (!a.isTrigger && !b.isTrigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					var s = Separation(a, b);
					if (s.depth < -contactSlop) continue;
					now.Add((a, b));
					if (touching.Contains((a, b))) continue;
					// A collider switched off by an earlier callback of this step gets no more messages.
					if (!a.isActiveAndEnabled || !b.isActiveAndEnabled || a.destroyed || b.destroyed) continue;
					if (a.isTrigger || b.isTrigger)
					{
						a.gameObject.SendMessage("OnTriggerEnter2D", b, SendMessageOptions.DontRequireReceiver);
						b.gameObject.SendMessage("OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						Vector2 point = b.Center + s.normal * Mathf.Abs(Vector2.Dot(b.HalfSize, s.normal));
						Vector2 rel = (ra != null ? ra.velocity : Vector2.zero) - (rb != null ? rb.velocity : Vector2.zero);
						Send(a, b, s.normal, point, rel);
						Send(b, a, -s.normal, point, -rel);
					}
				}
			touching = now;
		}

		static void Send(Collider2D self, Collider2D other, Vector2 normal, Vector2 point, Vector2 rel)
		{
			if (self.destroyed || other.destroyed) return;
			var contact = new ContactPoint2D { point = point, normal = normal, collider = other, otherCollider = self };
			self.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = other, otherCollider = self,
				contacts = new[] { contact }, relativeVelocity = rel }, SendMessageOptions.DontRequireReceiver);
		}
	}
}
