// Stand-in for the Unity engine: Ray, RaycastHit, Physics (raycasts, contact messages), Collider, BoxCollider, Rigidbody, Collision.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) => origin + direction * distance;
		public override string ToString() => "Origin: " + origin + ", Dir: " + direction;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
		public Transform transform => collider != null ? collider.transform : null;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents => size * 0.5f;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
		public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
		internal static Bounds FromPoints(IEnumerable<Vector3> points)
		{
			Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
			foreach (Vector3 p in points)
			{
				lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
				hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
			}
			return lo.x > hi.x ? new Bounds() : new Bounds((lo + hi) * 0.5f, hi - lo);
		}
		public override string ToString() => "Center: " + center + ", Extents: " + extents;
	}

	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	/// <summary>What OnCollisionEnter receives: the other collider and one contact point.</summary>
	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public ContactPoint[] contacts;
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();
		internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;
		/// <summary>World-space box around the collider.</summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
		internal virtual bool Hit(Ray ray, float maxDistance, out RaycastHit hit) { hit = default(RaycastHit); return false; }
	}

	/// <summary>A box in the object's local space (rotation and scale of the transform apply).</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		/// <summary>Added at run time to an object with a mesh, it takes the mesh's bounds, as in Unity.</summary>
		internal void FitMesh()
		{
			Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
			if (mesh != null) { center = mesh.bounds.center; size = mesh.bounds.size; }
		}

		public override Bounds bounds
		{
			get
			{
				var corners = new List<Vector3>();
				for (int i = 0; i < 8; i++)
					corners.Add(transform.TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f))));
				return Bounds.FromPoints(corners);
			}
		}

		internal override bool Hit(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
			int axis = 0;
			for (int i = 0; i < 3; i++)
			{
				float lo = center[i] - Math.Abs(size[i]) / 2, hi = center[i] + Math.Abs(size[i]) / 2;
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo || o[i] > hi) return false;
					continue;
				}
				float a = (lo - o[i]) / d[i], b = (hi - o[i]) / d[i];
				if (a > b) { float s = a; a = b; b = s; }
				if (a > tin) { tin = a; axis = i; }
				if (b < tout) tout = b;
			}
			if (tin > tout || tin < 0 || tin > maxDistance) return false;
			var n = Vector3.zero;
			n[axis] = d[axis] > 0 ? -1 : 1;
			hit = new RaycastHit { collider = this, distance = tin, point = ray.GetPoint(tin), normal = (transform.rotation * n).normalized };
			return true;
		}
	}

	/// <summary>Integrates velocity, forces and gravity every physics step (Host.Step) unless kinematic or asleep.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f, drag;
		public bool useGravity = true, isKinematic;
		public RigidbodyConstraints constraints;
		Vector3 acceleration;
		bool sleeping;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			sleeping = false;
			switch (mode)
			{
				case ForceMode.Force: acceleration += force / mass; break;
				case ForceMode.Acceleration: acceleration += force; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}

		public void Sleep() { sleeping = true; velocity = Vector3.zero; }
		public void WakeUp() => sleeping = false;

		/// <summary>
		/// Only velocity and position are integrated: there is no rotation and no contact response,
		/// so bodies pass through one another instead of being pushed apart by Unity's solver;
		/// contacts only raise messages in Collide.
		/// </summary>
		internal void Move(float dt)
		{
			Vector3 a = acceleration;
			acceleration = Vector3.zero;
			if (isKinematic || sleeping) return;
			if (useGravity) a += Physics.gravity;
			Vector3 v = velocity + a * dt;
			if (drag > 0) v *= 1f / (1f + drag * dt);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			velocity = v;
			transform.position += v * dt;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int IgnoreRaycastLayer = 2;
		static HashSet<long> touching = new HashSet<long>();

		/// <summary>Enabled colliders on active objects, except the "Ignore Raycast" layer.</summary>
		static IEnumerable<Collider> Targets() => Object.FindObjectsOfType<Collider>().Where(c => c.Live && c.gameObject.layer != IgnoreRaycastLayer);

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Targets())
				if (c.Hit(ray, maxDistance, out RaycastHit h)) hits.Add(h);
			// Hits come back sorted nearest first; Unity's RaycastAll makes no promise about their
			// order.
			return hits.OrderBy(h => h.distance).ToArray();
		}

		/// <summary>The nearest hit; rays starting inside a collider do not hit it.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{
			RaycastHit[] all = RaycastAll(ray, maxDistance);
			hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
			return all.Length > 0;
		}

		internal static void Clear() { touching.Clear(); gravity = new Vector3(0, -9.81f, 0); }

		/// <summary>At the end of each frame: two solid colliders whose boxes newly overlap, one of them on a
		/// non-kinematic Rigidbody, both get OnCollisionEnter(Collision).</summary>
		internal static void Collide()
		{
			// Triggers are left out and only OnCollisionEnter is ever sent: there is no
			// OnTriggerEnter, OnCollisionStay or OnCollisionExit here, unlike Unity.
			Collider[] all = Object.FindObjectsOfType<Collider>().Where(c => c.Live && !c.isTrigger).ToArray();
			var bodies = all.Select(c => c.attachedRigidbody).ToArray();
			// Overlap is tested on world axis-aligned boxes around each collider, so rotated boxes
			// can count as touching before the colliders themselves meet, which Unity would not
			// report.
			var boxes = all.Select(c => c.bounds).ToArray();
			var now = new HashSet<long>();
			var enter = new List<(int, int)>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					Rigidbody a = bodies[i], b = bodies[j];
					if (a == b || !(a != null && !a.isKinematic || b != null && !b.isKinematic) || !boxes[i].Intersects(boxes[j])) continue;
					int x = all[i].GetInstanceID(), y = all[j].GetInstanceID();
					long key = ((long)Math.Min(x, y) << 32) | (uint)Math.Max(x, y);
					now.Add(key);
					if (!touching.Contains(key)) enter.Add((i, j));
				}
			touching = now;
			foreach (var (i, j) in enter)
			{
				// A single contact at the midpoint of the two box centres, with its normal along
				// the line between the centres; Unity reports the real contact points from its
				// solver.
				Vector3 p = Vector3.Lerp(boxes[i].center, boxes[j].center, 0.5f);
				Send(all[i], all[j], bodies[j], p);
				Send(all[j], all[i], bodies[i], p);
			}
		}

		static void Send(Collider self, Collider other, Rigidbody otherBody, Vector3 point)
		{
			if (!self.Live) return;
			var contact = new ContactPoint { point = point, normal = (self.bounds.center - other.bounds.center).normalized, thisCollider = self, otherCollider = other };
			var collision = new Collision { collider = other, rigidbody = otherBody, contacts = new[] { contact } };
			self.gameObject.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
		}
	}
}
