// Stand-in for the Unity engine: GL and Gizmos keep their state (matrices, mode, colour) and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GL
	{
		public const int LINES = 1;
		public const int TRIANGLES = 4;
		public const int QUADS = 7;

		private static readonly Stack<bool> matrices = new Stack<bool>();
		private static int mode = -1;
		private static Color color = UnityEngine.Color.white;
		private static Vector3 texCoord;
		private static readonly List<Vector3> vertices = new List<Vector3>();

		public static void PushMatrix() => matrices.Push(true);

		public static void PopMatrix() => matrices.Pop();

		public static void Begin(int primitiveMode)
		{
			mode = primitiveMode;
			vertices.Clear();
		}

		public static void End() => mode = -1;

		public static void Color(Color c) => color = c;

		public static void TexCoord3(float x, float y, float z) => texCoord = new Vector3(x, y, z);

		public static void Vertex3(float x, float y, float z) => vertices.Add(new Vector3(x, y, z));
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawRay(Vector3 from, Vector3 direction)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}
	}
}
