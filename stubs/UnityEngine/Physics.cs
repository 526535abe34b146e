// Stand-in for the Unity engine's physics, plain: colliders with world bounds and real ray tests,
// raycasts and sphere overlaps with layer masks, trigger and collision messages from overlapping
// bounds, and rigidbodies that integrate velocity and forces each fixed step. There is no
// collision response. Layer names come from the game's layer settings (ProjectSettings/layers.txt).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force,
		Acceleration,
		Impulse,
		VelocityChange
	}

	public struct LayerMask
	{
		static Dictionary<string, int> layers;

		public static int NameToLayer(string layerName)
		{
			if (layers == null)
			{
				layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 } };
				string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "layers.txt");
				if (File.Exists(file))
				{
					foreach (string line in File.ReadAllLines(file))
					{
						string[] parts = line.Trim().Split(new char[] { ' ' }, 2);
						if (parts.Length == 2)
						{
							layers[parts[1]] = int.Parse(parts[0]);
						}
					}
				}
			}
			int layer;
			return layers.TryGetValue(layerName, out layer) ? layer : -1;
		}
	}

	public sealed class PhysicMaterial : Object
	{
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial sharedMaterial;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null)
					{
						return r;
					}
				}
				return null;
			}
		}

		/// <summary>The shape as a box in the object's local space.</summary>
		internal virtual Bounds LocalBox
		{
			get { return new Bounds(Vector3.zero, Vector3.one); }
		}

		public virtual Bounds bounds
		{
			get { Bounds b = LocalBox; return Physics.WorldBounds(transform, b.center, b.size); }
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float d;
			Vector3 normal;
			if (!Intersect(ray, out d, out normal) || d > distance)
			{
				return false;
			}
			hitInfo.collider = this;
			hitInfo.distance = d;
			hitInfo.point = ray.GetPoint(d);
			hitInfo.normal = normal;
			return true;
		}

		/// <summary>The ray against the local box, in local space; the distance is in world units.</summary>
		internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 origin = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 direction = toLocal.MultiplyVector(ray.direction);
			Bounds box = LocalBox;
			float local;
			distance = 0f;
			normal = Vector3.zero;
			if (!box.IntersectRay(new Ray(origin, direction), out local))
			{
				return false;
			}
			// As in the engine, a ray that starts inside the box does not detect it.
			if (local < 0f)
			{
				return false;
			}
			Vector3 localHit = origin + direction.normalized * local;
			Vector3 worldHit = transform.TransformPoint(localHit);
			distance = Vector3.Distance(ray.origin, worldHit);
			Vector3 q = localHit - box.center;
			Vector3 e = box.extents;
			Vector3 n = Mathf.Abs(Mathf.Abs(q.x) - e.x) < Mathf.Abs(Mathf.Abs(q.y) - e.y) ? new Vector3(Mathf.Sign(q.x), 0f, 0f) : new Vector3(0f, Mathf.Sign(q.y), 0f);
			if (Mathf.Abs(Mathf.Abs(q.z) - e.z) < Mathf.Min(Mathf.Abs(Mathf.Abs(q.x) - e.x), Mathf.Abs(Mathf.Abs(q.y) - e.y)))
			{
				n = new Vector3(0f, 0f, Mathf.Sign(q.z));
			}
			normal = transform.TransformDirection(n).normalized;
			return true;
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public Vector3 extents
		{
			get { return size * 0.5f; }
			set { size = value * 2f; }
		}

		internal override Bounds LocalBox
		{
			get { return new Bounds(center, size); }
		}
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}

		internal override Bounds LocalBox
		{
			get { return new Bounds(center, Vector3.one * radius * 2f); }
		}

		public override Bounds bounds
		{
			get { return new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2f); }
		}

		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 c = transform.TransformPoint(center);
			float r = WorldRadius;
			Vector3 m = ray.origin - c;
			float b = Vector3.Dot(m, ray.direction);
			float k = Vector3.Dot(m, m) - r * r;
			distance = 0f;
			normal = Vector3.zero;
			if (k > 0f && b > 0f)
			{
				return false;
			}
			float discriminant = b * b - k;
			if (discriminant < 0f)
			{
				return false;
			}
			distance = Mathf.Max(0f, -b - Mathf.Sqrt(discriminant));
			normal = (ray.GetPoint(distance) - c).normalized;
			return true;
		}
	}

	/// <summary>Tested as the box around the capsule.</summary>
	public sealed class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override Bounds LocalBox
		{
			get
			{
				Vector3 size = Vector3.one * radius * 2f;
				size[direction] = Mathf.Max(height, radius * 2f);
				return new Bounds(center, size);
			}
		}
	}

	public sealed class Rigidbody : Component
	{
		Vector3 force;

		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public float maxAngularVelocity = 7f;
		public bool useGravity = true;
		public bool isKinematic;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: this.force += force; break;
				case ForceMode.Acceleration: this.force += force * mass; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}

		public void Sleep()
		{
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		internal void Integrate(float dt)
		{
			if (!isKinematic)
			{
				Vector3 acceleration = force / mass + (useGravity ? Physics.gravity : Vector3.zero);
				velocity = (velocity + acceleration * dt) * (1f / (1f + drag * dt));
				angularVelocity *= 1f / (1f + angularDrag * dt);
				if (angularVelocity.magnitude > maxAngularVelocity)
				{
					angularVelocity = angularVelocity.normalized * maxAngularVelocity;
				}
				transform.position += velocity * dt;
				if (angularVelocity.sqrMagnitude > 0f)
				{
					transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
				}
			}
			force = Vector3.zero;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	/// <summary>What a collision message tells one side about the other.</summary>
	public sealed class Collision
	{
		public Collider collider { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public Transform transform { get { return collider.transform; } }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public static float minPenetrationForPenalty = 0.01f;

		static HashSet<long> ignoredLayers = new HashSet<long>();
		static Dictionary<long, KeyValuePair<Collider, Collider>> touching = new Dictionary<long, KeyValuePair<Collider, Collider>>();

		internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
		{
			Matrix4x4 m = t.localToWorldMatrix;
			Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				b.Encapsulate(m.MultiplyPoint3x4(corner));
			}
			return b;
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			long key = LayerKey(layer1, layer2);
			if (ignore)
			{
				ignoredLayers.Add(key);
			}
			else
			{
				ignoredLayers.Remove(key);
			}
		}

		static long LayerKey(int a, int b)
		{
			return Math.Min(a, b) * 64L + Math.Max(a, b);
		}

		static List<Collider> Colliders(int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
				{
					list.Add(c);
				}
			}
			return list;
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				RaycastHit hit;
				if (c.Raycast(ray, out hit, distance))
				{
					hits.Add(hit);
				}
			}
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit hit in RaycastAll(ray, distance, layerMask))
			{
				if (!found || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders(-1))
			{
				Bounds b = c.bounds;
				Vector3 closest = Vector3.Max(b.min, Vector3.Min(b.max, position));
				if ((closest - position).sqrMagnitude <= radius * radius)
				{
					found.Add(c);
				}
			}
			return found.ToArray();
		}

		/// <summary>One fixed step: rigidbodies move, then overlaps send Enter, Stay and Exit.</summary>
		internal static void Step(float dt)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				((Rigidbody)o).Integrate(dt);
			}
			List<Collider> colliders = Colliders(-1);
			Dictionary<long, KeyValuePair<Collider, Collider>> now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i];
					Collider b = colliders[j];
					Rigidbody ra = a.attachedRigidbody;
					Rigidbody rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || (ra != null && ra == rb) || ignoredLayers.Contains(LayerKey(a.gameObject.layer, b.gameObject.layer)))
					{
						continue;
					}
					if (!(a.isTrigger || b.isTrigger) && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic))
					{
						continue;
					}
					if (a.bounds.Intersects(b.bounds))
					{
						long key = Math.Min(a.GetInstanceID(), b.GetInstanceID()) * (1L << 32) + Math.Max(a.GetInstanceID(), b.GetInstanceID());
						now[key] = new KeyValuePair<Collider, Collider>(a, b);
					}
				}
			}
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> pair in now)
			{
				Notify(pair.Value.Key, pair.Value.Value, touching.ContainsKey(pair.Key) ? "Stay" : "Enter");
			}
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> pair in touching)
			{
				if (!now.ContainsKey(pair.Key) && pair.Value.Key && pair.Value.Value)
				{
					Notify(pair.Value.Key, pair.Value.Value, "Exit");
				}
			}
			touching = now;
		}

		static void Notify(Collider a, Collider b, string phase)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			Tell(a, b, trigger, phase);
			if (a && b)
			{
				Tell(b, a, trigger, phase);
			}
		}

		/// <summary>The message goes to the collider's object and to its rigidbody's object if that is another.</summary>
		static void Tell(Collider self, Collider other, bool trigger, string phase)
		{
			object arg = other;
			if (!trigger)
			{
				Collision c = new Collision();
				c.collider = other;
				Rigidbody mine = self.attachedRigidbody;
				Rigidbody theirs = other.attachedRigidbody;
				c.relativeVelocity = (mine != null ? mine.velocity : Vector3.zero) - (theirs != null ? theirs.velocity : Vector3.zero);
				ContactPoint p = new ContactPoint();
				p.point = other.bounds.center;
				p.normal = (self.bounds.center - other.bounds.center).normalized;
				p.thisCollider = self;
				p.otherCollider = other;
				c.contacts = new ContactPoint[] { p };
				arg = c;
			}
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
			self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject && body.gameObject.activeInHierarchy)
			{
				body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal static void Reset()
		{
			ignoredLayers.Clear();
			touching.Clear();
		}
	}
}
