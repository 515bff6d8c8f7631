using UnityEngine;

namespace Sticky.Utils.RoadGenerator {
	/// <summary>
	/// A point of the road graph, joining segmentA (behind it) to segmentB (ahead, along its forward).
	/// </summary>
	public class ConnectionPoint : MonoBehaviour {
		public MeshSegment segmentA = null;
		public MeshSegment segmentB = null;

		public Vector3 position {
			get {
				return transform.position;
			}
		}

		/// <summary>
		/// The Bezier control point on the side of segment: along forward for segmentB, against it
		/// otherwise, at the road's curvaturePercentage of the distance to the nearest other point
		/// of the segment.
		/// </summary>
		public Vector3 GetControlFor(MeshSegment segment) {
			float distance = float.PositiveInfinity;
			foreach(var p in segment.connections) {
				if(p != this)
					distance = Mathf.Min(distance, (p.position - position).magnitude);
			}
			Vector3 direction = segment == segmentB? transform.forward: -transform.forward;
			return position + direction * distance * segment.road.curvaturePercentage;
		}

		/// <summary>
		/// Destroys the point with its segments.
		/// </summary>
		public void Delete() {
			if(segmentA != null)
				DestroyImmediate(segmentA.gameObject);
			if(segmentB != null)
				DestroyImmediate(segmentB.gameObject);
			DestroyImmediate(gameObject);
		}

		public void DrawInGizmo() {
			if(segmentA != null)
				Gizmos.DrawLine(position, GetControlFor(segmentA));
		}

		public void DrawOutGizmo() {
			if(segmentB != null)
				Gizmos.DrawLine(position, GetControlFor(segmentB));
		}
	}
}
