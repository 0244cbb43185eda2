// Stand-in for UnityEngine's physics: Collider and its shapes, WheelCollider, Rigidbody, Physics queries,
// Collision, RaycastHit. Plain, no solver: colliders have world bounds from their transform (a box or
// capsule is the world box around it, a sphere stays a sphere). Each fixed step bodies move by their
// velocity, grounded wheels drive their body, and overlapping colliders get OnTrigger*/OnCollision*
// under Unity's rules. The ground is a plane at y = 0 plus the tops of solid colliders under a point:
// gravity pulls a body only while it is above that ground, and a body on it slows by friction.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2 }
	public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }
	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1 }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Collider() { Physics.Add(this); }
		/// <summary>The Rigidbody on this object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.gameObject.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		public Bounds bounds { get { Shape(out Bounds b, out _); return b; } }
		// The world box, and the world radius when the shape is a sphere (else negative).
		internal virtual void Shape(out Bounds b, out float sphere) { b = new Bounds(transform.position, Vector3.zero); sphere = -1f; }
		internal static Bounds Box(Transform t, Vector3 center, Vector3 half)
		{
			Vector3 s = t.lossyScale; Quaternion r = t.rotation;
			Vector3 x = r * new Vector3(half.x * s.x, 0f, 0f), y = r * new Vector3(0f, half.y * s.y, 0f), z = r * new Vector3(0f, 0f, half.z * s.z);
			Vector3 e = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
			return new Bounds(t.position + r * Vector3.Scale(s, center), e * 2f);
		}
		internal static Bounds Ball(Transform t, Vector3 center, float radius, out float sphere)
		{
			Vector3 s = t.lossyScale;
			sphere = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return new Bounds(t.position + t.rotation * Vector3.Scale(s, center), Vector3.one * sphere * 2f);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
		internal override void Shape(out Bounds b, out float sphere) { sphere = -1f; b = Box(transform, center, size * 0.5f); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override void Shape(out Bounds b, out float sphere) { b = Ball(transform, center, radius, out sphere); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public int direction = 1;
		internal override void Shape(out Bounds b, out float sphere)
		{
			Vector3 half = Vector3.one * radius;
			half[direction] = Mathf.Max(height * 0.5f, radius);
			sphere = -1f; b = Box(transform, center, half);
		}
	}

	public struct JointSpring { public float spring, damper, targetPosition; }
	public struct WheelFrictionCurve { public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness; }
	public struct WheelHit { public Vector3 point, normal; public float forwardSlip, sidewaysSlip; }

	/// <summary>A wheel on the ground (within its radius and suspension of it) drives, brakes and steers its
	/// body each fixed step; rpm follows the body's forward speed. Wheels take no part in contacts or queries.</summary>
	public class WheelCollider : Collider
	{
		public float radius = 0.5f, suspensionDistance = 0.3f;
		public float motorTorque, brakeTorque, steerAngle;
		public JointSpring suspensionSpring;
		public WheelFrictionCurve forwardFriction, sidewaysFriction;
		public float rpm { get; internal set; }
		internal bool grounded;
		internal Vector3 groundPoint;
		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit { point = groundPoint, normal = Vector3.up };
			return grounded && enabled;
		}
		internal override void Shape(out Bounds b, out float sphere) { b = Ball(transform, Vector3.zero, radius, out sphere); }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1f, drag;
		public bool isKinematic, useGravity = true;
		public RigidbodyConstraints constraints;
		public Rigidbody() { Physics.Add(this); }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
		/// <summary>Changes velocity: a force over one fixed step, an impulse at once (both divided by mass), or a
		/// velocity change. Kinematic bodies take no force.</summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			float m = Mathf.Max(mass, 1e-4f);
			velocity += mode == ForceMode.VelocityChange ? force : mode == ForceMode.Impulse ? force / m : force / m * Time.fixedDeltaTime;
		}
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
		/// <summary>Pushes away from the point (lowered by upwardsModifier), falling off linearly to nothing at the radius.</summary>
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 p = transform.position;
			float dist = Vector3.Distance(p, position);
			if (radius > 0f && dist > radius) return;
			Vector3 dir = (p - (position - Vector3.up * upwardsModifier)).normalized;
			AddForce((dir == Vector3.zero ? Vector3.up : dir) * force * (radius > 0f ? 1f - dist / radius : 1f), mode);
		}
	}

	public class Rigidbody2D : Component { public Vector2 velocity; }

	public struct ContactPoint { public Vector3 point, normal; public Collider thisCollider; }

	/// <summary>Describes the other side of a contact: its collider, and its Rigidbody's object when it has one.</summary>
	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public Vector3 impulse { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
		public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
		public Transform transform => gameObject.transform;
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		internal Collider hitCollider;
		public Collider collider => hitCollider;
		public Rigidbody rigidbody => hitCollider != null ? hitCollider.attachedRigidbody : null;
		public Transform transform { get { Rigidbody r = rigidbody; return r != null ? r.transform : hitCollider != null ? hitCollider.transform : null; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public static int solverIterationCount = 6;
		const int DefaultRaycastLayers = ~4;
		const float Friction = 0.6f, Rolling = 0.3f;
		static readonly List<Collider> colliders = new List<Collider>();
		static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		static Dictionary<(int, int), Contact> contacts = new Dictionary<(int, int), Contact>();

		class Contact { public Collider a, b; public Rigidbody ra, rb; public bool trigger; }
		struct Shape { public Collider c; public Rigidbody rb; public Bounds b; public float r; }

		static Physics() { Engine.FixedStepHooks += Step; Engine.ResetHooks += Clear; }
		internal static void Add(Collider c) { colliders.Add(c); }
		internal static void Add(Rigidbody r) { bodies.Add(r); }
		static void Clear()
		{
			colliders.Clear(); bodies.Clear(); ignored.Clear(); contacts.Clear();
			gravity = new Vector3(0f, -9.81f, 0f); solverIterationCount = 6;
		}

		static bool Live(Component c) => !c.destroyed && c.go != null && c.go.activeInHierarchy && !c.go.IsPrefab;
		static bool Dynamic(Rigidbody r) => r != null && !r.isKinematic;
		static (int, int) Key(Collider a, Collider b) { int x = a.GetInstanceID(), y = b.GetInstanceID(); return x < y ? (x, y) : (y, x); }
		static Shape ShapeOf(Collider c) { c.Shape(out Bounds b, out float r); return new Shape { c = c, b = b, r = r }; }

		// ---- queries (Unity's default: they hit triggers) ----
		static IEnumerable<Shape> Query(int mask, QueryTriggerInteraction q)
		{
			for (int i = 0; i < colliders.Count; i++)
			{
				Collider c = colliders[i];
				if (!c.enabled || c.destroyed || c.go == null || c is WheelCollider || (mask & (1 << c.go.layer)) == 0) continue;
				if ((c.isTrigger && q == QueryTriggerInteraction.Ignore) || !Live(c)) continue;
				yield return ShapeOf(c);
			}
		}

		// Ray against a shape grown by `grow`; a ray starting inside hits only when `inside` (at distance 0).
		static bool Ray(Shape s, Vector3 o, Vector3 d, float grow, bool inside, out float t, out Vector3 n)
		{
			t = 0f; n = -d;
			if (s.r >= 0f)
			{
				float R = s.r + grow; Vector3 oc = o - s.b.center;
				float c = Vector3.Dot(oc, oc) - R * R, b = Vector3.Dot(oc, d), disc = b * b - c;
				if (c <= 0f) return inside;
				if (disc < 0f || (t = -b - Mathf.Sqrt(disc)) < 0f) return false;
				n = (o + d * t - s.b.center).normalized;
				return true;
			}
			Vector3 mn = s.b.min - Vector3.one * grow, mx = s.b.max + Vector3.one * grow;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f) { if (o[i] < mn[i] || o[i] > mx[i]) return false; continue; }
				float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax || tmax < 0f) return false;
			}
			if (tmin <= 0f) return inside;
			t = tmin; n = Vector3.zero; n[axis] = -Mathf.Sign(d[axis]);
			return true;
		}

		static List<RaycastHit> Cast(Vector3 o, Vector3 dir, float max, int mask, QueryTriggerInteraction q, float grow)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = dir.normalized;
			if (d.sqrMagnitude < 0.5f) return hits;
			foreach (Shape s in Query(mask, q))
				if (Ray(s, o, d, grow, grow > 0f, out float t, out Vector3 n) && t <= max)
					hits.Add(new RaycastHit { point = grow > 0f && t == 0f ? Vector3.zero : o + d * t - n * grow, normal = n, distance = t, hitCollider = s.c });
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits;
		}
		static bool First(List<RaycastHit> hits, out RaycastHit hit) { hit = hits.FirstOrDefault(); return hits.Count > 0; }
		static bool Touches(Shape s, Vector3 p, float r) => s.r >= 0f ? (s.b.center - p).sqrMagnitude <= (s.r + r) * (s.r + r) : s.b.SqrDistance(p) <= r * r;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) => Raycast(origin, direction, out hit, maxDistance, DefaultRaycastLayers);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) => First(Cast(origin, direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, 0f), out hit);
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Cast(origin, direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, 0f).ToArray();
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) => Linecast(start, end, out _, layerMask);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask) => Linecast(start, end, out hit, layerMask, QueryTriggerInteraction.UseGlobal);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			First(Cast(start, end - start, (end - start).magnitude, layerMask, queryTriggerInteraction, 0f), out hit);
		/// <summary>Hits for colliders the sphere touches at the start come first, at distance 0 and point zero (as in Unity).</summary>
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance) => Cast(origin, direction, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal, radius).ToArray();
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) => Query(layerMask, QueryTriggerInteraction.UseGlobal).Where(s => Touches(s, position, radius)).Select(s => s.c).ToArray();
		public static bool CheckSphere(Vector3 position, float radius, int layerMask) => Query(layerMask, QueryTriggerInteraction.UseGlobal).Any(s => Touches(s, position, radius));
		public static void IgnoreCollision(Collider a, Collider b) { if (a != null && b != null) ignored.Add(Key(a, b)); }

		// ---- the fixed step ----
		static List<Shape> Snapshot(bool wheels)
		{
			List<Shape> list = new List<Shape>();
			foreach (Collider c in colliders)
				if (c.enabled && (wheels || !(c is WheelCollider)) && Live(c)) { Shape s = ShapeOf(c); s.rb = c.attachedRigidbody; list.Add(s); }
			return list;
		}

		// The ground under p: the plane y = 0 (when p is not below it) or the highest solid collider top
		// under p and not above it, leaving out the body's own colliders. False when there is none.
		static bool Ground(Vector3 p, Rigidbody self, List<Shape> shapes, out float y)
		{
			bool found = p.y >= -0.1f; y = 0f;
			foreach (Shape s in shapes)
			{
				if (s.c.isTrigger || s.c is WheelCollider || (self != null && (object)s.rb == self)) continue;
				Bounds b = s.b; float top = b.max.y;
				if (top > p.y + 0.1f || (found && top <= y) || p.x < b.min.x || p.x > b.max.x || p.z < b.min.z || p.z > b.max.z) continue;
				y = top; found = true;
			}
			return found;
		}

		static void Step()
		{
			float dt = Time.deltaTime;
			colliders.RemoveAll(c => c.destroyed);
			bodies.RemoveAll(r => r.destroyed);
			List<Shape> shapes = Snapshot(true);
			Dictionary<Rigidbody, List<WheelCollider>> wheels = new Dictionary<Rigidbody, List<WheelCollider>>();
			foreach (Shape s in shapes)
				if (s.c is WheelCollider w && s.rb != null)
				{
					if (!wheels.TryGetValue(s.rb, out List<WheelCollider> l)) wheels[s.rb] = l = new List<WheelCollider>();
					l.Add(w);
				}
			foreach (Rigidbody rb in bodies.ToList())
				if (!rb.isKinematic && Live(rb)) Move(rb, wheels.TryGetValue(rb, out List<WheelCollider> l) ? l : null, shapes, dt);
			Touch(Snapshot(false));
		}

		static void Move(Rigidbody rb, List<WheelCollider> wheels, List<Shape> shapes, float dt)
		{
			Transform t = rb.transform;
			Vector3 p = t.position, v = rb.velocity;
			bool rolling = wheels != null && Drive(rb, wheels, shapes, dt, ref v);
			bool hasGround = Ground(p, rb, shapes, out float gy);
			bool onGround = rolling || (hasGround && p.y <= gy + 0.01f);
			if (rb.useGravity && hasGround && !onGround) v += gravity * dt;
			if (rolling && v.y < 0f) v.y = 0f;
			v *= Mathf.Clamp01(1f - rb.drag * dt);
			Vector3 np = p + v * dt;
			if (hasGround && np.y < gy && p.y >= gy - 0.01f) { np.y = gy; if (v.y < 0f) v.y = 0f; onGround = true; }
			if (onGround && !rolling && rb.useGravity)
			{
				Vector3 h = new Vector3(v.x, 0f, v.z);
				float sp = h.magnitude, dec = Friction * Mathf.Abs(gravity.y) * dt;
				if (sp > 0f) v -= h * Mathf.Min(1f, dec / sp);
			}
			rb.velocity = v;
			if ((np - p).sqrMagnitude > 0f) t.position = np;
		}

		// Grounded wheels push the body along its flat forward by motor torque / radius and slow it by brake
		// torque / radius, each force held to the tyre's grip (its share of the weight times its forward
		// friction, stiffness x extremum value, 1 when unset), with a little rolling loss; they turn it by the
		// mean steer angle over the wheelbase and keep it from sliding sideways. False when no wheel is grounded.
		static bool Drive(Rigidbody rb, List<WheelCollider> wheels, List<Shape> shapes, float dt, ref Vector3 v)
		{
			Transform t = rb.transform;
			Vector3 fwd = new Vector3(t.forward.x, 0f, t.forward.z).normalized, pos = t.position;
			float push = 0f, brake = 0f, steer = 0f, zMin = float.MaxValue, zMax = float.MinValue;
			int n = 0, steered = 0;
			foreach (WheelCollider w in wheels)
			{
				Vector3 c = w.transform.position;
				float r = Mathf.Max(w.radius, 0.01f);
				w.grounded = Ground(c, rb, shapes, out float gy) && c.y - r - w.suspensionDistance <= gy + 0.05f;
				w.groundPoint = new Vector3(c.x, gy, c.z);
				if (!w.grounded) continue;
				n++;
				if (Mathf.Abs(w.steerAngle) > 0.01f) { steer += w.steerAngle; steered++; }
				float z = Vector3.Dot(c - pos, fwd); zMin = Mathf.Min(zMin, z); zMax = Mathf.Max(zMax, z);
			}
			if (n == 0 || fwd == Vector3.zero) return false;
			float m = Mathf.Max(rb.mass, 1e-4f), load = m * Mathf.Abs(gravity.y) / n;
			foreach (WheelCollider w in wheels)
			{
				if (!w.grounded) continue;
				float r = Mathf.Max(w.radius, 0.01f), mu = w.forwardFriction.stiffness * w.forwardFriction.extremumValue, grip = load * (mu > 0f ? mu : 1f);
				push += Mathf.Clamp(w.motorTorque / r, -grip, grip); brake += Mathf.Min(Mathf.Abs(w.brakeTorque) / r, grip);
			}
			float vf = Vector3.Dot(v, fwd) + push / m * dt;
			vf = Mathf.MoveTowards(vf, 0f, (brake / m + Rolling) * dt);
			if (steered > 0)
			{
				float wheelbase = zMax - zMin > 0.5f ? zMax - zMin : 2.5f;
				t.Rotate(Vector3.up, vf * Mathf.Tan(steer / steered * Mathf.Deg2Rad) / wheelbase * Mathf.Rad2Deg * dt, Space.World);
				fwd = new Vector3(t.forward.x, 0f, t.forward.z).normalized;
			}
			v = fwd * vf + Vector3.up * v.y;
			foreach (WheelCollider w in wheels) if (w.grounded) w.rpm = vf / (2f * Mathf.PI * Mathf.Max(w.radius, 0.01f)) * 60f;
			return true;
		}

		static bool Overlap(Shape a, Shape b)
		{
			if (a.r >= 0f && b.r >= 0f) return (a.b.center - b.b.center).sqrMagnitude <= (a.r + b.r) * (a.r + b.r);
			if (a.r >= 0f) return b.b.SqrDistance(a.b.center) <= a.r * a.r;
			if (b.r >= 0f) return a.b.SqrDistance(b.b.center) <= b.r * b.r;
			return a.b.Intersects(b.b);
		}

		// Pairs need a Rigidbody on one side (two colliders of one body never pair); a trigger on either
		// side makes it a trigger pair, else it is a collision pair only when a side is non-kinematic.
		static void Touch(List<Shape> shapes)
		{
			shapes.Sort((x, y) => x.b.min.x.CompareTo(y.b.min.x));
			Dictionary<(int, int), Contact> now = new Dictionary<(int, int), Contact>();
			for (int i = 0; i < shapes.Count; i++)
				for (int j = i + 1; j < shapes.Count && shapes[j].b.min.x <= shapes[i].b.max.x; j++)
				{
					Shape a = shapes[i], b = shapes[j];
					if ((object)a.rb == null && (object)b.rb == null) continue;
					if ((object)a.rb == b.rb) continue;
					bool trigger = a.c.isTrigger || b.c.isTrigger;
					if (!trigger && !Dynamic(a.rb) && !Dynamic(b.rb)) continue;
					(int, int) key = Key(a.c, b.c);
					if (ignored.Contains(key) || !Overlap(a, b)) continue;
					now[key] = new Contact { a = a.c, b = b.c, ra = a.rb, rb = b.rb, trigger = trigger };
				}
			Dictionary<(int, int), Contact> before = contacts;
			contacts = now;
			foreach (KeyValuePair<(int, int), Contact> p in before)
				if (!now.TryGetValue(p.Key, out Contact k) || k.trigger != p.Value.trigger) Send(p.Value, "Exit");
			foreach (KeyValuePair<(int, int), Contact> p in now)
				Send(p.Value, before.TryGetValue(p.Key, out Contact k) && k.trigger == p.Value.trigger ? "Stay" : "Enter");
		}

		// Trigger messages reach each collider's object and its Rigidbody's object; collision messages reach
		// the Rigidbody's object (or the collider's when it has none). Disabled scripts get them too.
		static void Send(Contact k, string phase)
		{
			if (k.trigger)
			{
				Deliver(k.a.gameObject, "OnTrigger" + phase, k.b);
				if (k.ra != null && k.ra.gameObject != k.a.gameObject) Deliver(k.ra.gameObject, "OnTrigger" + phase, k.b);
				Deliver(k.b.gameObject, "OnTrigger" + phase, k.a);
				if (k.rb != null && k.rb.gameObject != k.b.gameObject) Deliver(k.rb.gameObject, "OnTrigger" + phase, k.a);
				return;
			}
			Deliver(k.ra != null ? k.ra.gameObject : k.a.gameObject, "OnCollision" + phase, Describe(k.a, k.ra, k.b, k.rb));
			Deliver(k.rb != null ? k.rb.gameObject : k.b.gameObject, "OnCollision" + phase, Describe(k.b, k.rb, k.a, k.ra));
		}

		static void Deliver(GameObject g, string message, object arg)
		{
			if (g == null || !g.activeInHierarchy) return;
			foreach (Component c in g.components.ToList()) if (c is MonoBehaviour && !c.destroyed) Engine.Call(c, message, arg, true);
		}

		// The contact as seen from `self`: the point is the middle of the two boxes' overlap, the normal points
		// from the other toward self, and the impulse is the relative velocity times the reduced mass.
		static Collision Describe(Collider self, Rigidbody selfBody, Collider other, Rigidbody otherBody)
		{
			Bounds a = self.bounds, b = other.bounds;
			Vector3 va = selfBody != null ? selfBody.velocity : Vector3.zero, vb = otherBody != null ? otherBody.velocity : Vector3.zero;
			float ma = Dynamic(selfBody) ? selfBody.mass : 0f, mb = Dynamic(otherBody) ? otherBody.mass : 0f;
			float reduced = ma > 0f && mb > 0f ? ma * mb / (ma + mb) : ma + mb;
			Vector3 n = (a.center - b.center).normalized;
			ContactPoint cp = new ContactPoint { point = (Vector3.Max(a.min, b.min) + Vector3.Min(a.max, b.max)) * 0.5f, normal = n == Vector3.zero ? Vector3.up : n, thisCollider = self };
			return new Collision { collider = other, rigidbody = otherBody, relativeVelocity = va - vb, impulse = (va - vb) * reduced, contacts = new[] { cp } };
		}
	}
}
