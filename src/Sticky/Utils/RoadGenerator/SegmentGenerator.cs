/*
 * Base for building either a visible mesh or a collider for one MeshSegment of a Road. Initialize
 * sets the target, the road and the type, and GenerateSegment then creates an empty object under
 * the definition's meshRoot. GenerateSegment fills subMeshes from the road's definition and hands
 * off to Split for junctions or to Curve for a plain two-point segment. Both hooks are empty here,
 * so subclasses produce the geometry; Clear destroys the created object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sticky.Utils.RoadGenerator {
	public class SegmentGenerator : MonoBehaviour {
		public Road road = null;
		public List<SubMesh> subMeshes = null;
		public GameObject targetObject = null;
		public MeshSegment target = null;
		public MeshType type = MeshType.mesh;

		/// <summary>
		/// Every setting is read live from the road's definition, so road must be set before use.
		/// </summary>
		protected MeshDefinition definition {
			get {
				return road.definition;
			}
		}
		
		/// <summary>
		/// GenerateSegment sets width and height from the mesh or the collider dimensions, and
		/// subclasses read them.
		/// </summary>
		protected float width;
		protected float height;
		
		public void Initialize(MeshSegment tgt, Road r, MeshType t) {
			target = tgt;
			road = r;
			type = t;
		}
		
		protected virtual void Split() {
		}

		protected virtual void Curve() {
		}
		
		/// <summary>
		/// A mesh gets the inside material; a collider gets the inner tag and layer. Both share the
		/// texture scale and the road's raycast and UV2 settings.
		/// </summary>
		protected SubMesh GetInnerMesh() {
			if(type == MeshType.mesh) {
				return new SubMesh(definition.insideMaterial, definition.insideMaterialTexurePerMeter, road.raycast, road.surfaceLayers, road.smoothingAngle, road.uv2Type, road.classicUV2Reference);
			} else {
				string tag = definition.innerTag;
				LayerMask lyr = definition.innerLayer;
				return new SubMesh(tag, lyr, definition.insideMaterialTexurePerMeter, road.raycast, road.surfaceLayers, road.smoothingAngle, road.uv2Type, road.classicUV2Reference);
			}
		}
		
		public GameObject GenerateSegment() {
			// Fewer than two connections yields null and creates no object.
			if (target.connections.Count < 2) {
				return null;
			}

			width = type==MeshType.mesh? definition.meshWidth : definition.colliderWidth;
			height = type==MeshType.mesh? definition.meshHeight : definition.colliderHeight;
			
			targetObject = new GameObject(type==MeshType.mesh? "Curved Segment": "Curved Collider");
			targetObject.transform.parent = definition.meshRoot.transform;
			targetObject.transform.position = Vector3.zero;
			// The world position and rotation are set to identity after parenting.
			targetObject.transform.rotation = Quaternion.identity;

			// More than two connections is a junction and asks for split submeshes; exactly two is
			// a single run.
			if (target.connections.Count > 2) {
				// Different roads
				subMeshes = definition.GetSubmeshes(true, road.raycast, road.surfaceLayers, road.smoothingAngle, type, road.uv2Type, road.classicUV2Reference);
				Split();
			}
			else if(target.connections.Count == 2) {
				// Same road
				subMeshes = definition.GetSubmeshes(false, road.raycast, road.surfaceLayers, road.smoothingAngle, type, road.uv2Type, road.classicUV2Reference);
				Curve();
			}
			
			return targetObject;
		}
		
		public void Clear() {
			// Destroys only the last object created by GenerateSegment.
			if(targetObject != null)
				DestroyImmediate(targetObject);
		}
	}
}
