// Plain stand-in for Unity's physics: rigidbodies integrate their velocity, colliders are boxes
// (their world bounds), and each fixed step sends the trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1 }
	public enum QueryTriggerInteraction { UseGlobal, Collide }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public bool detectCollisions = true;
		public float drag;
		internal Vector3 force;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		/// <summary>
		/// There is no mass here, so both modes change velocity as on a Unity body of mass 1; Unity
		/// divides force and impulse by the body's mass.
		/// </summary>
		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			if (mode == ForceMode.Impulse) velocity += f;
			else force += f;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }
		internal virtual Bounds Local { get { return new Bounds(Vector3.zero, Vector3.one); } }
		/// <summary>
		/// Every collider here collides and is queried as its world axis-aligned bounds box,
		/// whereas Unity uses the real box, sphere or mesh shape.
		/// </summary>
		public Bounds bounds { get { return Local.Transformed(transform.localToWorldMatrix); } }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds Local { get { return new Bounds(center, size); } }
	}
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Bounds Local { get { return new Bounds(center, Vector3.one * radius * 2); } }
	}
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override Bounds Local { get { return sharedMesh != null ? sharedMesh.bounds : base.Local; } }
	}

	public struct ContactPoint
	{
		public Vector3 normal;
		public Collider otherCollider;
	}
	public class Collision
	{
		public ContactPoint[] contacts;
	}
	public struct RaycastHit
	{
		public Collider collider;
	}

	public struct JointMotor
	{
		public float targetVelocity;
	}
	public class HingeJoint : Component
	{
		public JointMotor motor;
		public bool useMotor;
		public Vector3 axis = Vector3.right;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		internal static void Reset() { touching.Clear(); gravity = new Vector3(0, -9.81f, 0); }

		static List<Collider> Live() { return Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList(); }

		internal static void Step(float dt)
		{
			foreach (HingeJoint h in Object.FindObjectsOfType<HingeJoint>())
				if (h.useMotor) h.transform.localRotation = h.transform.localRotation * Quaternion.AngleAxis(h.motor.targetVelocity * dt, h.axis);
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
			{
				if (rb.isKinematic) { rb.force = Vector3.zero; continue; }
				rb.velocity += (rb.force + (rb.useGravity ? gravity : Vector3.zero)) * dt;
				rb.velocity *= Mathf.Max(0, 1 - rb.drag * dt);
				rb.force = Vector3.zero;
				rb.position += rb.velocity * dt;
			}
			List<Collider> cols = Live();
			var now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb) continue;
					if ((ra != null && !ra.detectCollisions) || (rb != null && !rb.detectCollisions)) continue;
					if (!a.bounds.Intersects(b.bounds)) continue;
					var pair = Tuple.Create(a, b);
					now.Add(pair);
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger) Separate(a, ra, b, rb);
					if (touching.Contains(pair)) continue;
					if (trigger) { Message(a, "OnTriggerEnter", b); Message(b, "OnTriggerEnter", a); }
					else if ((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))
					{
						Message(a, "OnCollisionEnter", Hit(a, b)); Message(b, "OnCollisionEnter", Hit(b, a));
					}
				}
			// Only trigger exits are sent here; Unity also sends OnTriggerStay, OnCollisionStay
			// and OnCollisionExit.
			foreach (var gone in touching.Where(p => !now.Contains(p)).ToList())
				if ((gone.Item1.isTrigger || gone.Item2.isTrigger) && gone.Item1 && gone.Item2)
				{
					Message(gone.Item1, "OnTriggerExit", gone.Item2); Message(gone.Item2, "OnTriggerExit", gone.Item1);
				}
			touching = now;
		}

		// The axis of least overlap, pointing from other towards self.
		static Vector3 Normal(Collider self, Collider other, out float depth)
		{
			Bounds a = self.bounds, b = other.bounds;
			Vector3 d = a.center - b.center;
			Vector3 overlap = a.extents + b.extents - new Vector3(Mathf.Abs(d.x), Mathf.Abs(d.y), Mathf.Abs(d.z));
			if (overlap.x <= overlap.y && overlap.x <= overlap.z) { depth = overlap.x; return new Vector3(d.x < 0 ? -1 : 1, 0, 0); }
			if (overlap.y <= overlap.z) { depth = overlap.y; return new Vector3(0, d.y < 0 ? -1 : 1, 0); }
			depth = overlap.z; return new Vector3(0, 0, d.z < 0 ? -1 : 1);
		}
		// A moving body is pushed out of a solid collider and loses its speed into it.
		static void Separate(Collider a, Rigidbody ra, Collider b, Rigidbody rb)
		{
			Rigidbody body = ra != null && !ra.isKinematic ? ra : rb;
			if (body == null || body.isKinematic) return;
			Collider self = body == ra ? a : b, other = body == ra ? b : a;
			float depth;
			Vector3 n = Normal(self, other, out depth);
			body.position += n * depth;
			float into = Vector3.Dot(body.velocity, n);
			if (into < 0) body.velocity -= n * into;
		}
		static Collision Hit(Collider self, Collider other)
		{
			float depth;
			Vector3 n = Normal(self, other, out depth);
			return new Collision
			{
				contacts = new[] { new ContactPoint { normal = n, otherCollider = other } }
			};
		}
		static void Message(Collider c, string name, object arg)
		{
			if (!c) return;
			List<GameObject> targets = new List<GameObject> { c.gameObject };
			Rigidbody r = c.attachedRigidbody;
			if (r != null && r.gameObject != c.gameObject) targets.Add(r.gameObject);
			foreach (GameObject g in targets)
				foreach (Component comp in g.components.ToList())
					if (comp is Behaviour b && b.isActiveAndEnabled) Host.Send(b, name, arg);
		}

		// Queries hit triggers too, as with Unity's default Physics.queriesHitTriggers.
		static bool Hits(Collider c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }
		public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default(Quaternion))
		{
			return OverlapBox(center, halfExtents, orientation, DefaultRaycastLayers).Length > 0;
		}
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default(Quaternion), int layerMask = AllLayers)
		{
			if (orientation == default(Quaternion)) orientation = Quaternion.identity;
			Bounds box = new Bounds(Vector3.zero, halfExtents * 2).Transformed(Matrix4x4.TRS(center, orientation, Vector3.one));
			return Live().Where(c => Hits(c, layerMask) && c.bounds.Intersects(box)).ToArray();
		}
		/// <summary>
		/// The q argument is ignored, so triggers are always hit, and each hit carries only its
		/// collider, whereas Unity also fills point, normal and distance.
		/// </summary>
		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			int n = 0;
			foreach (Collider c in Live())
			{
				float dist;
				if (n >= results.Length || !Hits(c, layerMask) || !c.bounds.IntersectRay(ray, out dist) || dist > maxDistance) continue;
				results[n++] = new RaycastHit { collider = c };
			}
			return n;
		}
	}
}
