// Stand-in for the Unity engine: colliders as plain shapes (a core point, segment or box, plus a radius) in world space.
using System;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		private bool m_Enabled = true;
		private bool m_IsTrigger;

		public bool enabled
		{
			get { return this.m_Enabled; }
			set
			{
				this.m_Enabled = value;
				this.EngineRefreshEnabled();
			}
		}

		internal override bool EngineEnabledSelf => this.m_Enabled;

		public bool isTrigger
		{
			get { return this.m_IsTrigger; }
			set { this.m_IsTrigger = value; }
		}

		public Rigidbody attachedRigidbody => this.GetComponentInParent<Rigidbody>();

		internal abstract Vector3 EngineCenter { get; }

		internal abstract float EngineRadius { get; }

		// Distance from EngineCenter that holds the whole shape.
		internal abstract float EngineReach { get; }

		// Closest point to p on the shape's core (the shape is the core grown by EngineRadius).
		internal abstract Vector3 EngineCorePoint(Vector3 p);

		// Distance along the ray to the shape grown by castRadius; rays starting inside hit nothing, as in Unity.
		internal abstract bool EngineCast(Ray ray, float castRadius, out float distance, out Vector3 normal);

		internal static bool RaySphere(Ray ray, Vector3 center, float radius, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 m = ray.origin - center;
			float c = Vector3.Dot(m, m) - radius * radius;
			float b = Vector3.Dot(m, ray.direction);
			if (c <= 0f || b > 0f)
			{
				return false;
			}
			float disc = b * b - c;
			if (disc < 0f)
			{
				return false;
			}
			distance = -b - (float)Math.Sqrt(disc);
			normal = (ray.GetPoint(distance) - center).normalized;
			return true;
		}

		internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len2 = ab.sqrMagnitude;
			if (len2 < 1E-12f)
			{
				return a;
			}
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
		}

		internal static float MaxAbs(float a, float b) => Math.Max(Math.Abs(a), Math.Abs(b));

		internal Vector3 HalfExtents(Vector3 size)
		{
			Vector3 s = this.transform.lossyScale;
			return new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
		}

		internal static Vector3 BoxPoint(Vector3 c, Quaternion rot, Vector3 h, Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(rot) * (p - c);
			l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
			return c + rot * l;
		}

		// Slab test against the box grown by castRadius on every side (edges and corners stay square).
		internal static bool BoxCast(Vector3 c, Quaternion rot, Vector3 h, Ray ray, float castRadius, out float distance, out Vector3 normal)
		{
			Quaternion inv = Quaternion.Inverse(rot);
			h += Vector3.one * castRadius;
			Vector3 o = inv * (ray.origin - c);
			Vector3 d = inv * ray.direction;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			distance = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : (i == 1 ? o.y : o.z);
				float di = i == 0 ? d.x : (i == 1 ? d.y : d.z);
				float hi = i == 0 ? h.x : (i == 1 ? h.y : h.z);
				if (Math.Abs(di) < 1E-12f)
				{
					if (oi < -hi || oi > hi)
					{
						return false;
					}
					continue;
				}
				float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
				float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
				if (near > tMin)
				{
					tMin = near;
					axis = i;
					sign = di > 0f ? -1f : 1f;
				}
				tMax = Math.Min(tMax, far);
				if (tMin > tMax)
				{
					return false;
				}
			}
			if (axis < 0 || tMin < 0f)
			{
				return false;
			}
			distance = tMin;
			normal = rot * new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		private Vector3 m_Center;
		private float m_Radius = 0.5f;

		public Vector3 center
		{
			get { return this.m_Center; }
			set { this.m_Center = value; }
		}

		public float radius
		{
			get { return this.m_Radius; }
			set { this.m_Radius = value; }
		}

		internal override Vector3 EngineCenter => this.transform.TransformPoint(this.m_Center);

		internal override float EngineRadius
		{
			get
			{
				Vector3 s = this.transform.lossyScale;
				return this.m_Radius * MaxAbs(MaxAbs(s.x, s.y), s.z);
			}
		}

		internal override float EngineReach => this.EngineRadius;

		internal override Vector3 EngineCorePoint(Vector3 p) => this.EngineCenter;

		internal override bool EngineCast(Ray ray, float castRadius, out float distance, out Vector3 normal)
		{
			return RaySphere(ray, this.EngineCenter, this.EngineRadius + castRadius, out distance, out normal);
		}
	}

	public class CapsuleCollider : Collider
	{
		private Vector3 m_Center;
		private float m_Radius = 0.5f;
		private float m_Height = 2f;
		private int m_Direction = 1;

		public Vector3 center
		{
			get { return this.m_Center; }
			set { this.m_Center = value; }
		}

		public float radius
		{
			get { return this.m_Radius; }
			set { this.m_Radius = value; }
		}

		public float height
		{
			get { return this.m_Height; }
			set { this.m_Height = value; }
		}

		public int direction
		{
			get { return this.m_Direction; }
			set { this.m_Direction = value; }
		}

		internal override Vector3 EngineCenter => this.transform.TransformPoint(this.m_Center);

		internal override float EngineRadius
		{
			get
			{
				Vector3 s = this.transform.lossyScale;
				float side = this.m_Direction == 0 ? MaxAbs(s.y, s.z) : (this.m_Direction == 1 ? MaxAbs(s.x, s.z) : MaxAbs(s.x, s.y));
				return this.m_Radius * side;
			}
		}

		private void Segment(out Vector3 a, out Vector3 b)
		{
			Vector3 s = this.transform.lossyScale;
			Vector3 axis = this.m_Direction == 0 ? Vector3.right : (this.m_Direction == 1 ? Vector3.up : Vector3.forward);
			float scale = Math.Abs(this.m_Direction == 0 ? s.x : (this.m_Direction == 1 ? s.y : s.z));
			float half = Math.Max(0f, this.m_Height * scale * 0.5f - this.EngineRadius);
			Vector3 c = this.EngineCenter;
			Vector3 d = this.transform.rotation * axis * half;
			a = c - d;
			b = c + d;
		}

		internal override float EngineReach
		{
			get
			{
				this.Segment(out Vector3 a, out Vector3 b);
				return (b - a).magnitude * 0.5f + this.EngineRadius;
			}
		}

		internal override Vector3 EngineCorePoint(Vector3 p)
		{
			this.Segment(out Vector3 a, out Vector3 b);
			return ClosestOnSegment(a, b, p);
		}

		internal override bool EngineCast(Ray ray, float castRadius, out float distance, out Vector3 normal)
		{
			this.Segment(out Vector3 a, out Vector3 b);
			float r = this.EngineRadius + castRadius;
			distance = float.PositiveInfinity;
			normal = Vector3.zero;
			if ((ray.origin - ClosestOnSegment(a, b, ray.origin)).sqrMagnitude <= r * r)
			{
				return false;
			}
			if (RaySphere(ray, a, r, out float da, out Vector3 na))
			{
				distance = da;
				normal = na;
			}
			if (RaySphere(ray, b, r, out float db, out Vector3 nb) && db < distance)
			{
				distance = db;
				normal = nb;
			}
			Vector3 ab = b - a;
			float len = ab.magnitude;
			if (len > 1E-06f)
			{
				Vector3 u = ab / len;
				Vector3 m = ray.origin - a;
				Vector3 dp = ray.direction - u * Vector3.Dot(ray.direction, u);
				Vector3 mp = m - u * Vector3.Dot(m, u);
				float qa = Vector3.Dot(dp, dp), qb = 2f * Vector3.Dot(mp, dp), qc = Vector3.Dot(mp, mp) - r * r;
				float disc = qb * qb - 4f * qa * qc;
				if (qa > 1E-12f && disc >= 0f)
				{
					float t = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
					float along = Vector3.Dot(m + ray.direction * t, u);
					if (t >= 0f && t < distance && along >= 0f && along <= len)
					{
						distance = t;
						Vector3 p = ray.GetPoint(t);
						normal = (p - ClosestOnSegment(a, b, p)).normalized;
					}
				}
			}
			return !float.IsPositiveInfinity(distance);
		}
	}

	public class BoxCollider : Collider
	{
		private Vector3 m_Center;
		private Vector3 m_Size = Vector3.one;

		public Vector3 center
		{
			get { return this.m_Center; }
			set { this.m_Center = value; }
		}

		public Vector3 size
		{
			get { return this.m_Size; }
			set { this.m_Size = value; }
		}

		internal override Vector3 EngineCenter => this.transform.TransformPoint(this.m_Center);

		internal override float EngineRadius => 0f;

		internal override float EngineReach => this.HalfExtents(this.m_Size).magnitude;

		internal override Vector3 EngineCorePoint(Vector3 p) => BoxPoint(this.EngineCenter, this.transform.rotation, this.HalfExtents(this.m_Size), p);

		internal override bool EngineCast(Ray ray, float castRadius, out float distance, out Vector3 normal)
		{
			return BoxCast(this.EngineCenter, this.transform.rotation, this.HalfExtents(this.m_Size), ray, castRadius, out distance, out normal);
		}
	}

	// Overlaps and sphere casts use the mesh's bounding box; rays hit its front-facing triangles.
	public class MeshCollider : Collider
	{
		private Mesh m_Mesh;

		public Mesh sharedMesh
		{
			get { return this.m_Mesh; }
			set { this.m_Mesh = value; }
		}

		/// <summary>
		/// Without a mesh the shape is a zero-size box at the transform's position that casts and
		/// overlaps can still find; in Unity a MeshCollider with no mesh takes part in no queries.
		/// </summary>
		private Bounds LocalBounds => this.m_Mesh != null ? this.m_Mesh.EngineBounds : new Bounds(Vector3.zero, Vector3.zero);

		internal override Vector3 EngineCenter => this.transform.TransformPoint(this.LocalBounds.center);

		internal override float EngineRadius => 0f;

		internal override float EngineReach => this.HalfExtents(this.LocalBounds.size).magnitude;

		internal override Vector3 EngineCorePoint(Vector3 p) => BoxPoint(this.EngineCenter, this.transform.rotation, this.HalfExtents(this.LocalBounds.size), p);

		internal override bool EngineCast(Ray ray, float castRadius, out float distance, out Vector3 normal)
		{
			if (castRadius > 0f || this.m_Mesh == null)
			{
				return BoxCast(this.EngineCenter, this.transform.rotation, this.HalfExtents(this.LocalBounds.size), ray, castRadius, out distance, out normal);
			}
			Vector3[] v = this.m_Mesh.EngineVertices;
			int[] tri = this.m_Mesh.EngineTriangles;
			Vector3[] w = new Vector3[v.Length];
			for (int i = 0; i < v.Length; i++)
			{
				w[i] = this.transform.TransformPoint(v[i]);
			}
			distance = float.PositiveInfinity;
			normal = Vector3.zero;
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 a = w[tri[i]], e1 = w[tri[i + 1]] - a, e2 = w[tri[i + 2]] - a;
				Vector3 n = Vector3.Cross(e1, e2);
				if (Vector3.Dot(n, ray.direction) >= 0f)
				{
					continue;
				}
				Vector3 pv = Vector3.Cross(ray.direction, e2);
				float det = Vector3.Dot(e1, pv);
				Vector3 tv = ray.origin - a;
				float u = Vector3.Dot(tv, pv) / det;
				Vector3 qv = Vector3.Cross(tv, e1);
				float vv = Vector3.Dot(ray.direction, qv) / det;
				float t = Vector3.Dot(e2, qv) / det;
				if (u >= 0f && vv >= 0f && u + vv <= 1f && t >= 0f && t < distance)
				{
					distance = t;
					normal = n.normalized;
				}
			}
			return !float.IsPositiveInfinity(distance);
		}
	}
}
