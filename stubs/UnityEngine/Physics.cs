// Stands in for the Unity engine: plain box physics (Rigidbody, BoxCollider, Physics, collisions and triggers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force,
		Acceleration,
		Impulse,
		VelocityChange
	}

	public class Rigidbody : Component
	{
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic;
		[NonSerialized] internal Vector3 v, w, dv, dw;
		Vector3 com, inertia;
		bool comSet, inertiaSet;

		public Vector3 velocity { get { return v; } set { v = value; } }
		public Vector3 angularVelocity { get { return w; } set { w = value; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>Local; defaults to the box collider's centre.</summary>
		public Vector3 centerOfMass
		{
			get
			{
				if (comSet)
					return com;
				// Only a BoxCollider on this object counts for the default centre in this stub,
				// and without one the centre is zero; Unity derives the automatic centre of mass
				// from all the body's colliders, children included.
				BoxCollider b = GetComponent<BoxCollider>();
				return b == null ? Vector3.zero : Vector3.Scale(b.center, transform.lossyScale);
			}
			set { com = value; comSet = true; }
		}
		public Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }

		/// <summary>Local diagonal; defaults to a solid box of the collider's size and the mass.</summary>
		public Vector3 inertiaTensor
		{
			get
			{
				if (inertiaSet)
					return inertia;
				// The default tensor in this stub is that of a solid box taken from one
				// BoxCollider, or a unit cube without one; Unity computes it from all attached
				// colliders and pairs it with inertiaTensorRotation.
				BoxCollider b = GetComponent<BoxCollider>() ?? GetComponentInChildren<BoxCollider>();
				Vector3 s = b == null ? Vector3.one : Vector3.Scale(b.size, b.transform.lossyScale);
				float k = mass / 12f;
				return new Vector3(k * (s.y * s.y + s.z * s.z), k * (s.x * s.x + s.z * s.z), k * (s.x * s.x + s.y * s.y));
			}
			set { inertia = value; inertiaSet = true; }
		}

		internal float InvMass { get { return isKinematic ? 0f : 1f / Math.Max(mass, 1e-6f); } }
		internal Vector3 InvInertia(Vector3 world)
		{
			if (isKinematic)
				return Vector3.zero;
			Quaternion r = transform.rotation;
			Vector3 l = Quaternion.Inverse(r) * world, i = inertiaTensor;
			return r * new Vector3(i.x > 0 ? l.x / i.x : 0, i.y > 0 ? l.y / i.y : 0, i.z > 0 ? l.z / i.z : 0);
		}
		internal void ApplyImpulse(Vector3 j, Vector3 point)
		{
			if (isKinematic)
				return;
			v += j * InvMass;
			w += InvInertia(Vector3.Cross(point - worldCenterOfMass, j));
		}

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			float dt = Time.fixedDeltaTime;
			dv += mode == ForceMode.Force ? force * (InvMass * dt) : mode == ForceMode.Acceleration ? force * dt : mode == ForceMode.Impulse ? force * InvMass : force;
		}
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			float dt = Time.fixedDeltaTime;
			dw += mode == ForceMode.Force ? InvInertia(torque) * dt : mode == ForceMode.Acceleration ? torque * dt : mode == ForceMode.Impulse ? InvInertia(torque) : torque;
		}
		/// <summary>The force plus its torque about the centre of mass.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return v + Vector3.Cross(w, worldPoint - worldCenterOfMass); }
	}

	public class Collider : Component
	{
		bool isEnabled = true;
		public bool isTrigger;
		[NonSerialized] int boxStamp = -1;
		[NonSerialized] Obb box;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; EngineHost.version++; } }
		internal override bool IsEnabled { get { return isEnabled; } }
		internal void Invalidate() { boxStamp = -1; }
		/// <summary>The world box, cached until the transform moves.</summary>
		internal Obb Box()
		{
			int st = transform.stamp;
			if (st != boxStamp)
			{
				box = MakeBox();
				boxStamp = st;
			}
			return box;
		}

		/// <summary>Its own Rigidbody or an ancestor's.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null)
						return r;
				}
				return null;
			}
		}
		public Bounds bounds { get { return Box().aabb; } }
		internal virtual Obb MakeBox() { return new Obb(transform.position, transform.rotation, Vector3.zero); }
	}

	public class BoxCollider : Collider
	{
		Vector3 c, s = Vector3.one;
		public Vector3 center { get { return c; } set { c = value; Invalidate(); } }
		public Vector3 size { get { return s; } set { s = value; Invalidate(); } }
		/// <summary>The box in the object's world transform, scaled by lossyScale.</summary>
		internal override Obb MakeBox()
		{
			Vector3 s = transform.lossyScale;
			return new Obb(transform.TransformPoint(center), transform.rotation, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f);
		}
	}

	/// <summary>An oriented box: centre, unit axes, half extents.</summary>
	internal sealed class Obb
	{
		public Vector3 c, e, a0, a1, a2;
		public Bounds aabb;
		public float radius;
		public Obb(Vector3 c, Quaternion r, Vector3 halfExtents)
		{
			this.c = c;
			e = halfExtents;
			a0 = r * Vector3.right;
			a1 = r * Vector3.up;
			a2 = r * Vector3.forward;
			aabb = Aabb();
			radius = e.magnitude;
		}
		public Vector3 Ax(int i) { return i == 0 ? a0 : i == 1 ? a1 : a2; }
		public Bounds Aabb()
		{
			Vector3 h = Vector3.zero;
			for (int i = 0; i < 3; i++)
				h += new Vector3(Math.Abs(Ax(i).x), Math.Abs(Ax(i).y), Math.Abs(Ax(i).z)) * e[i];
			return new Bounds(c, h * 2f);
		}
		public Vector3[] Vertices()
		{
			Vector3[] vs = new Vector3[8];
			for (int i = 0; i < 8; i++)
				vs[i] = c + a0 * ((i & 1) == 0 ? -e.x : e.x) + a1 * ((i & 2) == 0 ? -e.y : e.y) + a2 * ((i & 4) == 0 ? -e.z : e.z);
			return vs;
		}
		public bool Contains(Vector3 p, float tol)
		{
			Vector3 d = p - c;
			for (int i = 0; i < 3; i++)
				if (Math.Abs(Vector3.Dot(d, Ax(i))) > e[i] + tol)
					return false;
			return true;
		}
		public Vector3 Closest(Vector3 p)
		{
			Vector3 d = p - c, r = c;
			for (int i = 0; i < 3; i++)
				r += Ax(i) * Mathf.Clamp(Vector3.Dot(d, Ax(i)), -e[i], e[i]);
			return r;
		}
		float Radius(Vector3 l) { return Math.Abs(Vector3.Dot(a0, l)) * e.x + Math.Abs(Vector3.Dot(a1, l)) * e.y + Math.Abs(Vector3.Dot(a2, l)) * e.z; }

		/// <summary>Separating axis test; n is the push direction for a (from b toward a), depth the overlap.</summary>
		public static bool Overlap(Obb a, Obb b, out Vector3 n, out float depth)
		{
			n = Vector3.up;
			depth = float.MaxValue;
			Vector3 d = a.c - b.c;
			for (int k = 0; k < 15; k++)
			{
				Vector3 l = k < 3 ? a.Ax(k) : k < 6 ? b.Ax(k - 3) : Vector3.Cross(a.Ax((k - 6) / 3), b.Ax((k - 6) % 3));
				float m = l.magnitude;
				if (m < 1e-4f)
					continue;
				l /= m;
				float dist = Vector3.Dot(d, l), o = a.Radius(l) + b.Radius(l) - Math.Abs(dist);
				if (o < 0)
					return false;
				if ((k < 6 ? o : o * 1.05f + 1e-3f) < depth)
				{
					depth = o;
					n = dist < 0 ? -l : l;
				}
			}
			return true;
		}

		/// <summary>Slab test; no hit when the ray starts inside.</summary>
		public bool Ray(Vector3 o, Vector3 dir, float maxDistance, out float t, out Vector3 normal)
		{
			float tmin = float.MinValue, tmax = float.MaxValue;
			normal = Vector3.zero;
			t = 0;
			// bounding sphere first
			Vector3 oc = c - o;
			float along = Mathf.Clamp(Vector3.Dot(oc, dir), 0f, maxDistance);
			if ((oc - dir * along).sqrMagnitude > radius * radius)
				return false;
			for (int i = 0; i < 3; i++)
			{
				Vector3 ai = Ax(i);
				float oi = Vector3.Dot(o - c, ai), di = Vector3.Dot(dir, ai);
				if (Math.Abs(di) < 1e-9f)
				{
					if (Math.Abs(oi) > e[i])
						return false;
					continue;
				}
				float t1 = (-e[i] - oi) / di, t2 = (e[i] - oi) / di;
				if (t1 > t2)
					(t1, t2) = (t2, t1);
				if (t1 > tmin)
				{
					tmin = t1;
					normal = di > 0 ? -ai : ai;
				}
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax)
					return false;
			}
			t = tmin;
			return tmin >= 0;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		internal Collider col;
		public Collider collider { get { return col; } }
		public Transform transform { get { return col?.transform; } }
		public Rigidbody rigidbody { get { return col?.attachedRigidbody; } }
	}

	public struct ContactPoint
	{
		internal Vector3 p, n;
		internal Collider a, b;
		public Vector3 point { get { return p; } }
		/// <summary>Points from the other body toward this one.</summary>
		public Vector3 normal { get { return n; } }
		public Collider thisCollider { get { return a; } }
		public Collider otherCollider { get { return b; } }
	}

	public class Collision
	{
		internal Collider other;
		internal Vector3 relVel, impact;
		internal ContactPoint[] points;
		public Collider collider { get { return other; } }
		public GameObject gameObject { get { return other?.gameObject; } }
		public Transform transform { get { return other?.transform; } }
		public Rigidbody rigidbody { get { return other?.attachedRigidbody; } }
		/// <summary>This body's velocity minus the other's at the contact, world.</summary>
		public Vector3 relativeVelocity { get { return relVel; } }
		public ContactPoint[] contacts { get { return points; } }
		/// <summary>The response's impulse on this body over its mass (a velocity change).</summary>
		public Vector3 impactForceSum { get { return impact; } }
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "BranchWalls" };
		public int value;
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, string.IsNullOrEmpty(layerName) ? null : layerName); }
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = -1;
		/// <summary>
		/// These response values are fixed in this stub; Unity takes bounciness and friction from
		/// the colliders' physic materials and exposes the angular limit as
		/// Rigidbody.maxAngularVelocity.
		/// </summary>
		const float Restitution = 0.1f, Friction = 0.3f, Slop = 0.01f, MaxAngularVelocity = 7f;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static Dictionary<long, Pair> touching = new Dictionary<long, Pair>(), inTrigger = new Dictionary<long, Pair>();

		internal static void Reset()
		{
			gravity = new Vector3(0, -9.81f, 0);
			touching.Clear();
			inTrigger.Clear();
		}

		class Pair
		{
			public Collider a, b;
			public Rigidbody ba, bb;
			public Vector3 n, p, vrel, impA;
			public float depth, kn, bias, jn, jt;
		}

		static int listVersion = -1;
		static Collider[] liveColliders;
		static Rigidbody[] liveBodies, attached;

		/// <summary>Enabled colliders and bodies of active scene objects, rebuilt when the scene changed.</summary>
		static Collider[] Live()
		{
			if (listVersion != EngineHost.version)
			{
				List<Collider> cols = new List<Collider>();
				List<Rigidbody> bodies = new List<Rigidbody>();
				foreach (Component c in EngineHost.components)
					if (c.Live)
						if (c is Collider col)
							cols.Add(col);
						else if (c is Rigidbody b)
							bodies.Add(b);
				liveColliders = cols.ToArray();
				liveBodies = bodies.ToArray();
				attached = Array.ConvertAll(liveColliders, c => c.attachedRigidbody);
				listVersion = EngineHost.version;
			}
			return liveColliders;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(origin, direction, out RaycastHit hit, distance, layerMask);
		}
		/// <summary>Nearest hit among enabled, non-trigger colliders of active objects whose layer is in the mask.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude < 0.5f)
				return false;
			float best = distance;
			bool hit = false;
			foreach (Collider c in Live())
			{
				// Triggers are always skipped in this stub; Unity's Raycast hits triggers by
				// default, following Physics.queriesHitTriggers.
				if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				if (c.Box().Ray(origin, dir, best, out float t, out Vector3 n) && t <= best)
				{
					best = t;
					hit = true;
					hitInfo = new RaycastHit { point = origin + dir * t, normal = n, distance = t, col = c };
				}
			}
			return hit;
		}

		/// <summary>Colliders (triggers too) touching the sphere.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Live())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && (c.Box().Closest(position) - position).sqrMagnitude <= radius * radius)
					found.Add(c);
			return found.ToArray();
		}

		static bool Dynamic(Rigidbody b) { return b != null && !b.isKinematic; }
		static float InvMass(Rigidbody b) { return Dynamic(b) ? b.InvMass : 0f; }
		static Vector3 PointVel(Rigidbody b, Vector3 p) { return b == null ? Vector3.zero : b.GetPointVelocity(p); }
		static float K(Rigidbody b, Vector3 r, Vector3 d) { return Dynamic(b) ? b.InvMass + Vector3.Dot(Vector3.Cross(b.InvInertia(Vector3.Cross(r, d)), r), d) : 0f; }
		static long Key(Collider a, Collider b) { return a.id < b.id ? (long)a.id << 32 | (uint)b.id : (long)b.id << 32 | (uint)a.id; }

		/// <summary>One step: integrate the bodies, resolve box contacts, send collision and trigger messages.</summary>
		internal static void Step(float dt)
		{
			Live();
			foreach (Rigidbody b in liveBodies)
			{
				if (!b.Live)
					continue;
				if (b.isKinematic)
				{
					b.dv = b.dw = Vector3.zero;
					continue;
				}
				b.v = (b.v + (b.useGravity ? gravity * dt : Vector3.zero) + b.dv) * (1f / (1f + b.drag * dt));
				b.w = (b.w + b.dw) * (1f / (1f + b.angularDrag * dt));
				b.dv = b.dw = Vector3.zero;
				if (b.w.magnitude > MaxAngularVelocity)
					b.w = b.w.normalized * MaxAngularVelocity;
				Vector3 com = b.centerOfMass, c = b.worldCenterOfMass + b.v * dt;
				float ang = b.w.magnitude * dt;
				Quaternion rot = b.transform.rotation;
				if (ang > 1e-7f)
					rot = Quaternion.AngleAxis(ang * Mathf.Rad2Deg, b.w) * rot;
				b.transform.rotation = rot;
				b.transform.position = c - rot * com;
			}

			Collider[] cols = Live();
			Obb[] boxes = Array.ConvertAll(cols, c => c.Box());
			Rigidbody[] bodies = attached;
			Dictionary<long, Pair> contacts = new Dictionary<long, Pair>(), triggers = new Dictionary<long, Pair>();
			// every pair with a body on at least one side (static pairs never interact)
			for (int i = 0; i < cols.Length; i++)
				for (int j = 0; j < cols.Length && !(bodies[i] is null); j++)
				{
					Rigidbody bi = bodies[i], bj = bodies[j];
					if (!(bj is null) && j <= i || ReferenceEquals(bi, bj) || !boxes[i].aabb.Intersects(boxes[j].aabb))
						continue;
					bool trig = cols[i].isTrigger || cols[j].isTrigger;
					if (!trig && !Dynamic(bi) && !Dynamic(bj))
						continue;
					if (!Obb.Overlap(boxes[i], boxes[j], out Vector3 n, out float depth))
						continue;
					Pair pr = new Pair { a = cols[i], b = cols[j], ba = bi, bb = bj, n = n, depth = depth };
					if (trig)
					{
						triggers[Key(pr.a, pr.b)] = pr;
						continue;
					}
					pr.p = ContactPoint(boxes[i], boxes[j], n);
					pr.vrel = PointVel(bi, pr.p) - PointVel(bj, pr.p);
					float vn = Vector3.Dot(pr.vrel, n);
					pr.bias = vn < -1f ? -Restitution * vn : 0f;
					pr.kn = K(bi, pr.p - (bi != null ? bi.worldCenterOfMass : pr.p), n) + K(bj, pr.p - (bj != null ? bj.worldCenterOfMass : pr.p), n);
					if (pr.kn > 0)
						contacts[Key(pr.a, pr.b)] = pr;
				}

			for (int it = 0; it < 6; it++)
				foreach (Pair c in contacts.Values)
					Solve(c);
			foreach (Pair c in contacts.Values)
			{
				float ia = InvMass(c.ba), ib = InvMass(c.bb), corr = Math.Max(c.depth - Slop, 0f) * 0.6f / (ia + ib);
				if (ia > 0)
					c.ba.transform.position += c.n * (corr * ia);
				if (ib > 0)
					c.bb.transform.position -= c.n * (corr * ib);
			}

			// Contacts only ever get OnCollisionEnter in this stub; Unity also sends
			// OnCollisionStay while two colliders keep touching and OnCollisionExit when they
			// part.
			foreach (KeyValuePair<long, Pair> kv in contacts)
				if (!touching.ContainsKey(kv.Key))
				{
					Pair c = kv.Value;
					Vector3 impA = Dynamic(c.ba) ? c.impA * c.ba.InvMass : c.impA * InvMass(c.bb);
					Vector3 impB = Dynamic(c.bb) ? -c.impA * c.bb.InvMass : -c.impA * InvMass(c.ba);
					// Each Collision carries one averaged contact point in this stub, where Unity
					// can report several points for a single touching pair.
					Send(c.a, c.ba, "OnCollisionEnter", new Collision { other = c.b, relVel = c.vrel, impact = impA, points = new[] { new ContactPoint { p = c.p, n = c.n, a = c.a, b = c.b } } });
					Send(c.b, c.bb, "OnCollisionEnter", new Collision { other = c.a, relVel = -c.vrel, impact = impB, points = new[] { new ContactPoint { p = c.p, n = -c.n, a = c.b, b = c.a } } });
				}
			touching = contacts;

			// Trigger pairs get Enter and Exit messages but never OnTriggerStay, which Unity sends
			// every physics step while the pair overlaps.
			foreach (KeyValuePair<long, Pair> kv in triggers)
				if (!inTrigger.ContainsKey(kv.Key))
				{
					Send(kv.Value.a, kv.Value.ba, "OnTriggerEnter", kv.Value.b);
					Send(kv.Value.b, kv.Value.bb, "OnTriggerEnter", kv.Value.a);
				}
			foreach (KeyValuePair<long, Pair> kv in inTrigger)
				if (!triggers.ContainsKey(kv.Key))
				{
					Send(kv.Value.a, kv.Value.ba, "OnTriggerExit", kv.Value.b);
					Send(kv.Value.b, kv.Value.bb, "OnTriggerExit", kv.Value.a);
				}
			inTrigger = triggers;
		}

		static void Solve(Pair c)
		{
			Vector3 ra = c.ba != null ? c.p - c.ba.worldCenterOfMass : Vector3.zero, rb = c.bb != null ? c.p - c.bb.worldCenterOfMass : Vector3.zero;
			Vector3 vr = PointVel(c.ba, c.p) - PointVel(c.bb, c.p);
			float dj = (c.bias - Vector3.Dot(vr, c.n)) / c.kn, jn = Math.Max(c.jn + dj, 0f);
			dj = jn - c.jn;
			c.jn = jn;
			Apply(c, c.n * dj);
			vr = PointVel(c.ba, c.p) - PointVel(c.bb, c.p);
			Vector3 vt = vr - c.n * Vector3.Dot(vr, c.n);
			float vtm = vt.magnitude;
			if (vtm < 1e-5f)
				return;
			Vector3 t = vt / vtm;
			float kt = K(c.ba, ra, t) + K(c.bb, rb, t), djt = Math.Min(vtm / kt, Friction * c.jn - c.jt);
			if (kt <= 0 || djt <= 0)
				return;
			c.jt += djt;
			Apply(c, -t * djt);
		}

		static void Apply(Pair c, Vector3 j)
		{
			c.impA += j;
			if (Dynamic(c.ba))
				c.ba.ApplyImpulse(j, c.p);
			if (Dynamic(c.bb))
				c.bb.ApplyImpulse(-j, c.p);
		}

		/// <summary>The centre of the corners inside the other box, else of the two deepest features.</summary>
		static Vector3 ContactPoint(Obb a, Obb b, Vector3 n)
		{
			Vector3 sum = Vector3.zero;
			int count = 0;
			foreach (Vector3 v in a.Vertices())
				if (b.Contains(v, 1e-3f))
				{
					sum += v;
					count++;
				}
			foreach (Vector3 v in b.Vertices())
				if (a.Contains(v, 1e-3f))
				{
					sum += v;
					count++;
				}
			if (count > 0)
				return sum / count;
			return (Support(a, -n) + Support(b, n)) * 0.5f;
		}

		static Vector3 Support(Obb o, Vector3 d)
		{
			Vector3[] vs = o.Vertices();
			float best = float.MinValue;
			foreach (Vector3 v in vs)
				best = Math.Max(best, Vector3.Dot(v, d));
			Vector3 sum = Vector3.zero;
			int count = 0;
			foreach (Vector3 v in vs)
				if (Vector3.Dot(v, d) > best - 1e-3f)
				{
					sum += v;
					count++;
				}
			return sum / count;
		}

		/// <summary>To the collider's object and, when it differs, to its body's object; every script gets it.</summary>
		static void Send(Collider to, Rigidbody body, string message, object arg)
		{
			if (Object.IsNull(to) || to.gameObject.destroyed)
				return;
			SendTo(to.gameObject, message, arg);
			if (body != null && body.gameObject != to.gameObject)
				SendTo(body.gameObject, message, arg);
		}

		static void SendTo(GameObject g, string message, object arg)
		{
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					EngineHost.Invoke(c, message, arg, true);
		}
	}
}
