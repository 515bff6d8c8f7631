using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sticky.Utils.RoadGenerator {
	/// <summary>
	/// What a road's segments are made of: the inside surface (material, or tag and layer for
	/// colliders), the sizes, and the object the generated pieces go under.
	/// </summary>
	[Serializable]
	public class MeshDefinition {
		public Material insideMaterial = null;
		public float insideMaterialTexurePerMeter = 0.1f;
		public string innerTag = "Untagged";
		public LayerMask innerLayer = 0;
		public float meshWidth = 4f;
		public float meshHeight = 0.1f;
		public float colliderWidth = 4f;
		public float colliderHeight = 1f;
		public GameObject meshRoot = null;

		public List<SubMesh> GetSubmeshes(bool split, bool raycast, LayerMask surfaceLayers, float smoothingAngle, MeshType type, UV2Type uv2Type, GameObject classicUV2Reference) {
			List<SubMesh> result = new List<SubMesh>();
			if(type == MeshType.mesh)
				result.Add(new SubMesh(insideMaterial, insideMaterialTexurePerMeter, raycast, surfaceLayers, smoothingAngle, uv2Type, classicUV2Reference));
			else
				result.Add(new SubMesh(innerTag, innerLayer, insideMaterialTexurePerMeter, raycast, surfaceLayers, smoothingAngle, uv2Type, classicUV2Reference));
			return result;
		}
	}
}
