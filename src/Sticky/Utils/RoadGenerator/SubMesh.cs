using System.Collections.Generic;
using UnityEngine;

namespace Sticky.Utils.RoadGenerator {
	/// <summary>
	/// Collects strips of road cross-sections and turns them into a Mesh: the top surface for a
	/// mesh, a slab of the given height under it for a collider. With raycast set, every edge point
	/// is dropped onto the surfaceLayers below or above it.
	/// </summary>
	public class SubMesh {
		private const float raycastHeight = 100f;

		private struct Section {
			public Vector3 left;
			public Vector3 right;
			public Vector3 normal;
			public float height;
			public float uLeft;
			public float uRight;
		}

		public float texturePerMeter;

		private Material material;
		private string tag;
		private LayerMask layer;
		private bool raycast;
		private LayerMask surfaceLayers;
		private List<List<Section>> strips = new List<List<Section>>();
		private List<Section> currentStrip = null;

		public SubMesh(Material material, float texturePerMeter, bool raycast, LayerMask surfaceLayers, float smoothingAngle, UV2Type uv2Type, GameObject classicUV2Reference) {
			this.material = material;
			this.texturePerMeter = texturePerMeter;
			this.raycast = raycast;
			this.surfaceLayers = surfaceLayers;
		}

		public SubMesh(string tag, LayerMask layer, float texturePerMeter, bool raycast, LayerMask surfaceLayers, float smoothingAngle, UV2Type uv2Type, GameObject classicUV2Reference) {
			this.tag = tag;
			this.layer = layer;
			this.texturePerMeter = texturePerMeter;
			this.raycast = raycast;
			this.surfaceLayers = surfaceLayers;
		}

		/// <summary>
		/// Adds a cross-section at pos, width to each side of it, to the current strip.
		/// </summary>
		public void AddStrip(Vector3 pos, Vector3 dir, Vector3 normal, float uLeft, float uRight, float width, float height, bool split) {
			Vector3 side = Vector3.Cross(normal, dir).normalized * width;
			Section section = new Section();
			section.left = Drop(pos - side, normal);
			section.right = Drop(pos + side, normal);
			section.normal = normal;
			section.height = height;
			section.uLeft = uLeft;
			section.uRight = uRight;
			if(currentStrip == null) {
				currentStrip = new List<Section>();
				strips.Add(currentStrip);
			}
			currentStrip.Add(section);
		}

		/// <summary>
		/// The next section starts a new strip.
		/// </summary>
		public void EndStrip() {
			currentStrip = null;
		}

		private Vector3 Drop(Vector3 point, Vector3 normal) {
			RaycastHit hit;
			if(raycast && Physics.Raycast(point + normal * raycastHeight, -normal, out hit, raycastHeight * 2f, surfaceLayers))
				return hit.point;
			return point;
		}

		public void Create(GameObject target, MeshType type) {
			// Each section is a ring of corners: left and right, plus right and left underneath for a collider.
			int corners = type == MeshType.mesh? 2: 4;
			int faces = type == MeshType.mesh? 1: 4;
			List<Vector3> vertices = new List<Vector3>();
			List<Vector3> normals = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<int> triangles = new List<int>();
			foreach(var strip in strips) {
				int first = vertices.Count;
				foreach(var s in strip) {
					vertices.Add(s.left);
					vertices.Add(s.right);
					uv.Add(new Vector2(s.uLeft, 0f));
					uv.Add(new Vector2(s.uRight, 1f));
					normals.Add(s.normal);
					normals.Add(s.normal);
					if(type != MeshType.mesh) {
						vertices.Add(s.right - s.normal * s.height);
						vertices.Add(s.left - s.normal * s.height);
						uv.Add(new Vector2(s.uRight, 1f));
						uv.Add(new Vector2(s.uLeft, 0f));
						normals.Add(-s.normal);
						normals.Add(-s.normal);
					}
				}
				for(int i=0; i<strip.Count-1; i++) {
					int ring = first + i * corners;
					int next = ring + corners;
					for(int f=0; f<faces; f++) {
						int a = f;
						int b = (f + 1) % corners;
						triangles.Add(ring + a);
						triangles.Add(next + a);
						triangles.Add(ring + b);
						triangles.Add(ring + b);
						triangles.Add(next + a);
						triangles.Add(next + b);
					}
				}
			}

			Mesh mesh = new Mesh();
			mesh.name = target.name;
			mesh.vertices = vertices.ToArray();
			mesh.normals = normals.ToArray();
			mesh.uv = uv.ToArray();
			mesh.triangles = triangles.ToArray();

			if(type == MeshType.mesh) {
				target.AddComponent<MeshFilter>().sharedMesh = mesh;
				target.AddComponent<MeshRenderer>().sharedMaterial = material;
			} else {
				target.AddComponent<MeshCollider>().sharedMesh = mesh;
				if(!string.IsNullOrEmpty(tag))
					target.tag = tag;
				int bits = layer;
				for(int i=0; i<32; i++) {
					if((bits & (1 << i)) != 0) {
						target.layer = i;
						break;
					}
				}
			}
		}
	}
}
