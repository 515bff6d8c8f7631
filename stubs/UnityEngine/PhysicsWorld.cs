// Stand-in for the Unity engine: Rigidbody, Physics queries and the per-frame trigger/collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		private Vector3 m_Velocity;
		private float m_Mass = 1f;
		private bool m_IsKinematic;
		[NonSerialized] private Vector3 pendingForce;

		public Vector3 velocity
		{
			get { return this.m_Velocity; }
			set { this.m_Velocity = value; }
		}

		public bool isKinematic
		{
			get { return this.m_IsKinematic; }
			set { this.m_IsKinematic = value; }
		}

		public Vector3 position
		{
			get { return this.transform.position; }
			set { this.transform.position = value; }
		}

		/// <summary>
		/// The position is ignored, so no torque results, unlike Unity.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			this.pendingForce += force;
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 offset = this.transform.position - from;
			float distance = offset.magnitude;
			if (explosionRadius > 0f && distance > explosionRadius)
			{
				return;
			}
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 direction = distance > 1E-06f ? offset / distance : Vector3.up;
			this.pendingForce += direction * explosionForce * falloff;
		}

		/// <summary>
		/// Only pending forces and velocity move the body; no gravity is applied, unlike Unity,
		/// where a body using gravity falls.
		/// </summary>
		internal void EngineMove(float dt)
		{
			if (this.m_IsKinematic)
			{
				this.pendingForce = Vector3.zero;
				return;
			}
			if (this.m_Mass > 0f)
			{
				this.m_Velocity += this.pendingForce / this.m_Mass * dt;
			}
			this.pendingForce = Vector3.zero;
			if (this.m_Velocity != Vector3.zero)
			{
				this.transform.position += this.m_Velocity * dt;
			}
		}
	}

	public struct RaycastHit
	{
		private Vector3 m_Point;
		private Vector3 m_Normal;
		private float m_Distance;
		private Collider m_Collider;

		internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
		{
			this.m_Point = point;
			this.m_Normal = normal;
			this.m_Distance = distance;
			this.m_Collider = collider;
		}

		public Vector3 point => this.m_Point;
		public Vector3 normal => this.m_Normal;
		public float distance => this.m_Distance;
		public Collider collider => this.m_Collider;

		public Transform transform
		{
			get
			{
				Rigidbody body = this.m_Collider != null ? this.m_Collider.attachedRigidbody : null;
				return body != null ? body.transform : (this.m_Collider != null ? this.m_Collider.transform : null);
			}
		}
	}

	public struct ContactPoint
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal Collider m_ThisCollider;

		public Vector3 point => this.m_Point;
		public Vector3 normal => this.m_Normal;
		public Collider thisCollider => this.m_ThisCollider;
	}

	public class Collision
	{
		internal Collider m_Collider;
		internal Vector3 m_RelativeVelocity;
		internal ContactPoint[] m_Contacts;

		public Collider collider => this.m_Collider;
		public Vector3 relativeVelocity => this.m_RelativeVelocity;
		public ContactPoint[] contacts => this.m_Contacts;
	}

	public static class Physics
	{
		private const int IgnoreRaycastLayer = 1 << 2;
		private const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		private const int AllLayers = ~0;

		private struct Contact
		{
			public bool Trigger;
			public Vector3 Point;
			public Vector3 Normal;
		}

		private static Dictionary<(Collider, Collider), Contact> touching = new Dictionary<(Collider, Collider), Contact>();

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(ray, 0f, out hitInfo, maxDistance, layerMask);
		}

		/// <summary>
		/// Sorted nearest first here; Unity leaves the order of RaycastAll results undefined.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Cast(ray, 0f, maxDistance, layerMask);
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (RaycastHit hit in Cast(ray, radius, maxDistance, layerMask))
			{
				if (!found || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Live(layerMask))
			{
				if ((position - c.EngineCorePoint(position)).magnitude <= radius + c.EngineRadius)
				{
					result.Add(c);
				}
			}
			return result.ToArray();
		}

		private static List<Collider> Live(int layerMask)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Component.EngineAll<Collider>())
			{
				if (c.EngineActiveAndEnabled && ((1 << c.gameObject.layer) & layerMask) != 0)
				{
					result.Add(c);
				}
			}
			return result;
		}

		private static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (ray.direction == Vector3.zero)
			{
				return hits;
			}
			foreach (Collider c in Live(layerMask))
			{
				if (c.EngineCast(ray, radius, out float distance, out Vector3 normal) && distance <= maxDistance)
				{
					Vector3 center = ray.GetPoint(distance);
					Vector3 point = radius > 0f ? c.EngineCorePoint(center) : center;
					if (radius > 0f && c.EngineRadius > 0f)
					{
						point += (center - point).normalized * c.EngineRadius;
					}
					hits.Add(new RaycastHit(point, normal, distance, c));
				}
			}
			return hits;
		}

		// Closest points of two shapes by alternating projection between their convex cores.
		private static bool Overlap(Collider a, Collider b, out Vector3 point, out Vector3 normal)
		{
			Vector3 pa = a.EngineCorePoint(b.EngineCenter);
			Vector3 pb = b.EngineCorePoint(pa);
			for (int i = 0; i < 24; i++)
			{
				pa = a.EngineCorePoint(pb);
				pb = b.EngineCorePoint(pa);
			}
			Vector3 d = pa - pb;
			float ra = a.EngineRadius, rb = b.EngineRadius;
			float distance = d.magnitude;
			normal = distance > 1E-06f ? d / distance : (a.EngineCenter - b.EngineCenter).normalized;
			point = pb + normal * ((distance + rb - ra) * 0.5f);
			return distance <= ra + rb + 1E-05f;
		}

		/// <summary>
		/// Overlapping shapes are only reported and never pushed apart, unlike Unity, which
		/// resolves contacts.
		/// </summary>
		internal static void EngineStep(float dt)
		{
			foreach (Rigidbody body in Component.EngineAll<Rigidbody>())
			{
				if (body.EngineActiveAndEnabled)
				{
					body.EngineMove(dt);
				}
			}
			List<Collider> colliders = Live(AllLayers);
			int count = colliders.Count;
			Rigidbody[] bodies = new Rigidbody[count];
			Vector3[] centers = new Vector3[count];
			float[] reach = new float[count];
			for (int i = 0; i < count; i++)
			{
				bodies[i] = colliders[i].attachedRigidbody;
				centers[i] = colliders[i].EngineCenter;
				reach[i] = colliders[i].EngineReach;
			}
			Dictionary<(Collider, Collider), Contact> now = new Dictionary<(Collider, Collider), Contact>();
			for (int i = 0; i < count; i++)
			{
				for (int j = i + 1; j < count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody ba = bodies[i], bb = bodies[j];
					bool trigger = a.isTrigger || b.isTrigger;
					float r = reach[i] + reach[j];
					// Trigger pairs with no Rigidbody on either side still report here. Kinematic
					// bodies also report collisions with each other and with static colliders.
					// Unity sends neither.
					if ((ba != null && ba == bb) || (!trigger && ba == null && bb == null) || (centers[i] - centers[j]).sqrMagnitude > r * r)
					{
						continue;
					}
					if (Overlap(a, b, out Vector3 point, out Vector3 normal))
					{
						now[(a, b)] = new Contact { Trigger = trigger, Point = point, Normal = normal };
					}
				}
			}
			Dictionary<(Collider, Collider), Contact> before = touching;
			touching = now;
			foreach (KeyValuePair<(Collider, Collider), Contact> pair in before)
			{
				if (!now.ContainsKey(pair.Key))
				{
					Notify(pair.Key.Item1, pair.Key.Item2, pair.Value, pair.Value.Trigger ? "OnTriggerExit" : "OnCollisionExit");
				}
			}
			// Only Enter and Exit messages are sent; Unity also sends OnTriggerStay and
			// OnCollisionStay on each step while a pair keeps touching.
			foreach (KeyValuePair<(Collider, Collider), Contact> pair in now)
			{
				if (!before.ContainsKey(pair.Key))
				{
					Notify(pair.Key.Item1, pair.Key.Item2, pair.Value, pair.Value.Trigger ? "OnTriggerEnter" : "OnCollisionEnter");
				}
			}
		}

		private static void Notify(Collider a, Collider b, Contact contact, string message)
		{
			Send(a, contact.Trigger ? (object)b : MakeCollision(a, b, contact.Point, contact.Normal), message);
			Send(b, contact.Trigger ? (object)a : MakeCollision(b, a, contact.Point, -contact.Normal), message);
		}

		/// <summary>
		/// One contact point is built per collision, where Unity may report several.
		/// </summary>
		private static Collision MakeCollision(Collider self, Collider other, Vector3 point, Vector3 normal)
		{
			Rigidbody mine = self.attachedRigidbody, theirs = other.attachedRigidbody;
			Vector3 relative = (mine != null ? mine.velocity : Vector3.zero) - (theirs != null ? theirs.velocity : Vector3.zero);
			return new Collision
			{
				m_Collider = other,
				m_RelativeVelocity = relative,
				m_Contacts = new[] { new ContactPoint { m_Point = point, m_Normal = normal, m_ThisCollider = self } }
			};
		}

		private static void Send(Collider self, object argument, string message)
		{
			if (self.EngineDestroyed || !self.gameObject.activeInHierarchy)
			{
				return;
			}
			self.gameObject.EngineSendMessage(message, argument);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject)
			{
				body.gameObject.EngineSendMessage(message, argument);
			}
		}
	}
}
