using System.Collections.Generic;
using UnityEngine;
using Sticky.Utils.Curves;

namespace Sticky.Utils.RoadGenerator {
	/// <summary>
	/// A piece of road between its connection points (two: a stretch; more: a junction), built by
	/// the SegmentGenerator on the same GameObject.
	/// </summary>
	public class MeshSegment : MonoBehaviour {
		public Road road = null;
		public List<ConnectionPoint> connections = new List<ConnectionPoint>();
		public int segments = 8;
		[SerializeField]
		private GameObject meshObject = null;
		[SerializeField]
		private GameObject colliderObject = null;

		/// <summary>
		/// The curve from connection index to the next one.
		/// </summary>
		public ICurve GetCurve(int index) {
			return GetCurve(connections[index], connections[(index + 1) % connections.Count]);
		}

		public ICurve GetCurve(ConnectionPoint from, ConnectionPoint to) {
			return new Bezier(from.position, from.GetControlFor(this), to.GetControlFor(this), to.position);
		}

		public void Regenerate() {
			Clear();
			SegmentGenerator generator = GetComponent<SegmentGenerator>();
			generator.Initialize(this, road, MeshType.mesh);
			meshObject = generator.GenerateSegment();
			if(road.colliderType != ColliderType.none) {
				generator.Initialize(this, road, MeshType.collider);
				colliderObject = generator.GenerateSegment();
			}
		}

		private void Clear() {
			if(meshObject != null)
				DestroyImmediate(meshObject);
			if(colliderObject != null)
				DestroyImmediate(colliderObject);
		}

		void OnDestroy() {
			Clear();
		}

		public void DrawCurveGizmos() {
			for(int i=0; i<connections.Count; i++)
				GetCurve(i).DrawGizmos(20);
		}
	}
}
