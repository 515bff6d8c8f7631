// Stand-in for the Unity engine: Mesh keeps its arrays (bounds follow the vertices) and MeshFilter holds one.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private Vector3[] m_Normals = new Vector3[0];
		private Vector2[] m_UV = new Vector2[0];
		private int[] m_Triangles = new int[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])this.m_Vertices.Clone(); }
			set { this.m_Vertices = (Vector3[])value.Clone(); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])this.m_Normals.Clone(); }
			set { this.m_Normals = (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])this.m_UV.Clone(); }
			set { this.m_UV = (Vector2[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])this.m_Triangles.Clone(); }
			// Unlike Unity, which also logs an error and keeps the old triangles when the index
			// count is not a multiple of three, this stub checks only the index range.
			set
			{
				foreach (int index in value)
				{
					if (index < 0 || index >= this.m_Vertices.Length)
					{
						Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
						return;
					}
				}
				this.m_Triangles = (int[])value.Clone();
			}
		}

		internal Vector3[] EngineVertices => this.m_Vertices;

		internal int[] EngineTriangles => this.m_Triangles;

		internal Bounds EngineBounds
		{
			get
			{
				if (this.m_Vertices.Length == 0)
				{
					return new Bounds(Vector3.zero, Vector3.zero);
				}
				Bounds b = new Bounds(this.m_Vertices[0], Vector3.zero);
				foreach (Vector3 v in this.m_Vertices)
				{
					b.Encapsulate(v);
				}
				return b;
			}
		}
	}

	public sealed class MeshFilter : Component
	{
		private Mesh m_Mesh;

		public Mesh sharedMesh
		{
			get { return this.m_Mesh; }
			set { this.m_Mesh = value; }
		}
	}
}
