// Stand-in for the engine (UnityEngine): plain physics. Colliders are boxes in world space (no
// rotation), rays hit them, rigidbodies move by velocity and gravity, and overlapping colliders send
// the trigger and collision messages. No solver: bodies pass through each other.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Collider : Component
	{
		internal bool enabledRaw = true;

		public bool isTrigger;
		public bool enabled { get { return enabledRaw; } set { enabledRaw = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }

		internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				Vector3 s = transform.lossyScale;
				Vector3 size = Vector3.Scale(local.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new Bounds(transform.TransformPoint(local.center), size);
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			float d;
			hit = new RaycastHit();
			if (!bounds.IntersectRay(ray, out d) || d > distance) return false;
			hit = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override Bounds LocalBounds { get { return new Bounds(center, Vector3.one * radius * 2); } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				// Impulse and Force ignore mass (this stub has none) and act as if the mass were
				// 1; the engine divides both by the rigidbody's mass.
				case ForceMode.Impulse: velocity += force; break;
				case ForceMode.VelocityChange: velocity += force; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				default: velocity += force * Time.fixedDeltaTime; break;
			}
		}
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~4;

		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static List<(Collider, Collider)> touchingOrder = new List<(Collider, Collider)>();

		static List<Collider> LiveColliders(int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Engine.LiveObjects(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
			}
			return list;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in LiveColliders(layerMask))
			{
				RaycastHit hit;
				if (c.Raycast(ray, out hit, distance)) hits.Add(hit);
			}
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit h in RaycastAll(ray, distance, layerMask))
				if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
			return found;
		}

		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit h;
			return Raycast(ray, out h, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit h;
			return Raycast(new Ray(origin, direction), out h, distance, layerMask);
		}

		internal static void Reset() { touching.Clear(); touchingOrder.Clear(); }

		/// <summary>One physics step: moves rigidbodies, then sends enter/stay/exit messages.</summary>
		internal static void Step(float dt)
		{
			foreach (Object o in Engine.LiveObjects(typeof(Rigidbody)))
			{
				Rigidbody rb = (Rigidbody)o;
				if (rb.isKinematic) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				rb.transform.position += rb.velocity * dt;
			}
			List<Collider> all = LiveColliders(-1);
			Bounds[] box = new Bounds[all.Count];
			for (int i = 0; i < all.Count; i++) box[i] = all[i].bounds;
			List<(Collider, Collider)> now = new List<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (a.gameObject == b.gameObject || !box[i].Intersects(box[j])) continue;
					now.Add((a, b));
				}
			HashSet<(Collider, Collider)> nowSet = new HashSet<(Collider, Collider)>(now);
			foreach ((Collider a, Collider b) in now)
				Send(a, b, touching.Contains((a, b)) ? "Stay" : "Enter");
			foreach ((Collider a, Collider b) in touchingOrder)
				if (!nowSet.Contains((a, b)) && !a.destroyed && !b.destroyed) Send(a, b, "Exit");
			touching = nowSet;
			touchingOrder = now;
		}

		static void Send(Collider a, Collider b, string phase)
		{
			// Trigger messages are sent even when neither collider has a rigidbody; the engine
			// needs a rigidbody on at least one side before it sends any trigger message.
			if (a.isTrigger || b.isTrigger)
			{
				Engine.SendMessageTo(a.gameObject, "OnTrigger" + phase, b);
				if (!b.destroyed) Engine.SendMessageTo(b.gameObject, "OnTrigger" + phase, a);
			}
			else if (a.attachedRigidbody != null || b.attachedRigidbody != null)
			{
				Engine.SendMessageTo(a.gameObject, "OnCollision" + phase, new Collision { collider = b });
				if (!b.destroyed) Engine.SendMessageTo(b.gameObject, "OnCollision" + phase, new Collision { collider = a });
			}
		}
	}
}
