/*
 * Keeps a road network as connection points linked by mesh segments, and turns that graph into
 * curves and regenerated meshes. Order rewrites the shared points list so that neighbouring points
 * sit next to each other. Regenerate, GetSingleCurve and GetCompoundedCurve call Order before they
 * read the graph. GetSingleCurve starts at the point nearest a position and walks segment to
 * segment with the backtracking FindCircuit until it returns to that point. DeleteNode and
 * RemoveDeadConnections drop stale entries from points and segments, and DeleteNode regenerates
 * the mesh when updateMeshWhenEditing is set.
 */
using System.Collections.Generic;
using Sticky.Utils.Curves;

using LayerMask = UnityEngine.LayerMask;
using UnityEngine;

namespace Sticky.Utils.RoadGenerator
{
	public class Road : MonoBehaviour
	{
		[HideInInspector]
		public bool showTerrainDebug = false;
		[HideInInspector]
		public bool showRoadDebug = false;
		
		[HideInInspector]
		public bool flip = false;
		[HideInInspector]
		public ColliderType colliderType;
		[HideInInspector]
		public ConnectionPoint activePoint = null;
		[HideInInspector]
		public UV2Type uv2Type;
		[HideInInspector]
		public GameObject classicUV2Reference = null;
		
		// Actually put to editor
		public bool trackDirection = false;
		public float curvaturePercentage = 0.3333f;
		public float gizmoSize = 2f;
		public int defaultSegments = 8;
		
		[HideInInspector]
		public List<Vector3> debugTris = new List<Vector3>();
		[HideInInspector]
		public float smoothingAngle = 0.1f;
		[HideInInspector]
		public bool raycast = true;
		[HideInInspector]
		public float boxColliderWidth = 4f;
		[HideInInspector]
		public float boxColliderHeight = 80f;
		/// <summary>
		/// Zero means unset, and the surfaceLayers getter then replaces it.
		/// </summary>
		public LayerMask _surfaceLayers = 0;
		[HideInInspector]
		public MeshDefinition definition = new MeshDefinition();
		[HideInInspector]
		public List<MeshSegment> segments = new List<MeshSegment>();
		[HideInInspector]
		public List<ConnectionPoint> points = new List<ConnectionPoint>();
		/// <summary>
		/// DeleteNode calls Regenerate only when this is true.
		/// </summary>
		public bool updateMeshWhenEditing = true;
		
		/// <summary>
		/// AddConnection and RemoveConnection keep this list symmetric between the two roads.
		/// </summary>
		[HideInInspector]
		public List<Road> connections = new List<Road>();
		
		[HideInInspector]
		public List<RoadFoliage> foliageData = new List<RoadFoliage>();
		
		public LayerMask surfaceLayers {
			get {
				// On first read of an unset mask, this stores the bit of the layer named "Surface"
				// and returns it from then on.
				if (_surfaceLayers == 0)
					_surfaceLayers = 1 << LayerMask.NameToLayer("Surface");
				return _surfaceLayers;
			}
			set {
				_surfaceLayers = value;
			}
		}
		
		/// <summary>
		/// Looks for a child with this name under the road and creates one parented to the road if
		/// none exists, so a Transform is always returned.
		/// </summary>
		public Transform GetDumpObject(string name) {
			Transform t = transform.Find(name);
			if(t == null) {
				GameObject go = new GameObject(name);
				t = go.transform;
				t.parent = transform;
			}
			return t;
		}
		
		public void Clear() {
			// GetDumpObject creates the child if it is absent, so the destroy always has a target;
			// connections and foliageData are not cleared.
			var dump = GetDumpObject("__RoadInternal");
			DestroyImmediate(dump.gameObject);
			segments.Clear();
			points.Clear();
			activePoint = null;
		}
		
		// Can be used to follow the curves. :)
		private void Investigate(MeshSegment m, List<ConnectionPoint> visited, List<ConnectionPoint> addTo) {
			if(m == null)
				return;
			foreach(var v in m.connections) {
				if(!visited.Contains(v))
					addTo.Add(v);
			}
		}
		
		/// <summary>
		/// Returns the index of the first point that is missing segmentA or segmentB, which is an
		/// open end; when every point has both, it returns 0.
		/// </summary>
		private int FindLowestConnect() {
			for(int i=0; i<points.Count; i++) {
				if(points[i].segmentA == null || points[i].segmentB == null) {
					return i;
				}
			}
				
			return 0;
		}
		
		/// <summary>
		/// Returns curve 0 of the first segment that holds both points, rebuilt as a reversed
		/// Bezier when b comes before a in that segment's list; that curve must be a Bezier or the
		/// cast throws.
		/// </summary>
		private ICurve GetSegmentCurve(ConnectionPoint a, ConnectionPoint b) {
			foreach(MeshSegment s in segments) {
				int idxA = s.connections.IndexOf(a);
				int idxB = s.connections.IndexOf(b);
				
				if(idxA >= 0 && idxB >= 0) {
					if(idxA < idxB) {
						return s.GetCurve(0);
					} else {
						Bezier c = (Bezier)s.GetCurve(0);
						return new Bezier(c.destination, c.controlPoint2, c.controlPoint1, c.origin);
					}
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// List.Add does no duplicate check, so calling this twice links the two roads twice.
		/// </summary>
		public void AddConnection(Road road) {
			connections.Add(road);
			road.connections.Add(this);
		}
		
		public void RemoveConnection(Road road) {
			connections.Remove(road);
			road.connections.Remove(this);
		}
		
		// This parses the entire road circuit.
		private bool FindCircuit(MeshSegment ms, ConnectionPoint start, List<ConnectionPoint> visited, List<ICurve> curves, bool left, bool first) {
			if(ms == null)
				return false;
			ConnectionPoint v = visited[visited.Count-1];
			
			int idx = ms.connections.IndexOf(v);
			
			// cpA and cpB are the connections on either side of v in the segment's list, with the
			// index passed through Math.Cycle. On the first step, or when left is true, cpA is the
			// next entry; otherwise the sides swap.
			var cpA = ms.connections[Math.Cycle(left||first? idx + 1: idx - 1, ms.connections.Count)];
			var cpB = ms.connections[Math.Cycle(left||first? idx - 1: idx + 1, ms.connections.Count)];
			
			// Needing more than two visited points stops the search from closing the loop straight
			// back through the start.
			if(visited.Count > 2 && (cpA == start || cpB == start)) {
				var curve = ms.GetCurve(v, start);
				// Each curve is flipped if it does not begin at v, so the list chains end to
				// start.
				if(!Math.ApproximatelyEqual(v.position, curve.Evaluate(0)))
					curve = curve.Flipped();
				curves.Add(curve);
				return true;
			}
			
			if(!visited.Contains(cpA)) {
				visited.Add(cpA);
				ICurve c = ms.GetCurve(v, cpA);
				if(!Math.ApproximatelyEqual(v.position, c.Evaluate(0)))
					c = c.Flipped();
				curves.Add(c);
				// Steps into the segment on the other side of cpA; a null there means a dead end
				// and returns false.
				if(FindCircuit(ms==cpA.segmentA? cpA.segmentB: cpA.segmentA, start, visited, curves, left, false))
					return true;
				// The branch failed, so its point and curve are taken back out before the other
				// side is tried.
				visited.Remove(cpA);
				curves.Remove(c);
			}
			
			if(!visited.Contains(cpB)) {
				visited.Add(cpB);
				ICurve c = ms.GetCurve(v, cpB);
				if(!Math.ApproximatelyEqual(v.position, c.Evaluate(0)))
					c = c.Flipped();
				curves.Add(c);
				if(FindCircuit(ms==cpB.segmentA? cpB.segmentB: cpB.segmentA, start, visited, curves, left, false))
					return true;
				visited.Remove(cpB);
				curves.Remove(c);
			}
			
			return false;
		}
		
		// Gets the curves from a certain point picking always left or right
		// Leftest: left=true
		// Rightest: left=false
		public List<ICurve> GetSingleCurve(Vector3 point, bool left) {
			Order();
			
			List<ICurve> res = new List<ICurve>();
			
			// Picks the point nearest by squared distance, and the first one wins a tie. An empty
			// points list leaves best null, and the next lines then throw.
			ConnectionPoint best = null;
			float bestDist = float.PositiveInfinity;
			foreach(var v in points) {
				float dist = (point - v.position).sqrMagnitude;
				if(dist < bestDist) {
					bestDist = dist;
					best = v;
				}
			}
			
			List<ConnectionPoint> visited = new List<ConnectionPoint>() {best};
			
			// If no circuit is found, every added curve has been backtracked, so the result is
			// empty.
			FindCircuit(best.segmentA ?? best.segmentB, best, visited, res, left, true);
			
			if(trackDirection) {
				// Reverse
				res.Reverse();
				// Flip
				for(int i=0; i<res.Count; i++) {
					res[i] = res[i].Flipped();
				}
			}
			
			return res;
		}
		
		// Gets the two curves that go from the given point back to the given point
		public List<ICurve> GetCurveExtremes(Vector3 point) {
			// The rightmost loop comes first, then the leftmost.
			List<ICurve> c = new List<ICurve>() {
				new CompoundedCurve(GetSingleCurve(point, false)),
				new CompoundedCurve(GetSingleCurve(point, true))
			};
			return c;
		}
		
		// Gets all the different curves (different paths on same curve are not counted)
		public List<ICurve> GetAllCurves() {
			List<ICurve> res = new List<ICurve>();
			
			foreach(MeshSegment ms in segments) {
				// Adds one curve per connection index of every segment, in list order.
				for(int i=0; i<ms.connections.Count; i++)
					res.Add(ms.GetCurve(i));
			}

			return res;
		}
		
		public CompoundedCurve GetCompoundedCurve() {
			// Made this way because not all segments may
			// have same curvature.
			Order();

			List<ICurve> allCurves = GetAllCurves();
			for(int i=0; i<allCurves.Count; i++) {
				// Each curve is flipped before merging, and near-straight Beziers become lines
				// within 0.01.
				allCurves[i] = allCurves[i].Flipped();
			}
			CompoundedCurve comp = new CompoundedCurve(allCurves);
			comp.ReplaceStraightBeziersByLines(0.01f);
			
			return comp;
		}
				
		// Private stuff
		private void Order() {
			if(points.Count == 0)
				return;

			// Rebuilds the list by walking the graph: start at an open end and keep appending a
			// not-yet-placed neighbour of the last placed point.
			List<ConnectionPoint> fixedPoints = new List<ConnectionPoint>(points.Count);
			List<ConnectionPoint> discards = new List<ConnectionPoint>();
			List<ConnectionPoint> visited = new List<ConnectionPoint>();
			
			int lowestConnect = FindLowestConnect();
			
			fixedPoints.Add(points[lowestConnect]);
			points.RemoveAt(lowestConnect);
			
			while(points.Count > 0) {
				visited.Clear();
				ConnectionPoint check = fixedPoints[fixedPoints.Count-1];
				Investigate(check.segmentA, fixedPoints, visited);
				Investigate(check.segmentB, fixedPoints, visited);
				
				if(visited.Count > 0) {
					// The last neighbour found is placed next, and the others go to discards to be
					// picked up when the walk dead-ends.
					fixedPoints.Add(visited[visited.Count - 1]);
					points.Remove(visited[visited.Count - 1]);
					visited.RemoveAt(visited.Count - 1);
					discards.AddRange(visited);
				} else if(discards.Count > 0) {
					// Has to stay in points!
					fixedPoints.Add(discards[discards.Count-1]);
					points.Remove(discards[discards.Count-1]);
					discards.RemoveAt(discards.Count-1);
				} else {
					// No neighbours and no discards are left, so a new chain starts at the next
					// open end among the remaining points.
					lowestConnect = FindLowestConnect();
					fixedPoints.Add(points[lowestConnect]);
					points.RemoveAt(lowestConnect);
				}
            }
			
			// The field now refers to the rebuilt list, and the old list was emptied during the
			// walk.
			points = fixedPoints;
        }

		public void Regenerate() {
			Order();

			foreach (MeshSegment m in segments) {
				m.Regenerate();
			}
		}

		/// <summary>
		/// Runs cleanup first, then removes and deletes p, then drops any segment that tests false,
		/// working on a copy so the list can change during the loop.
		/// </summary>
		public void DeleteNode(ConnectionPoint p) {
			if(p == activePoint)
				activePoint = null;
			
			RemoveDeadConnections();
			
			points.Remove(p);
			p.Delete();
			
			// Remove deleted segments.
			foreach(MeshSegment ms in segments.ToArray())
				if(!ms) segments.Remove(ms);
			
			if(updateMeshWhenEditing)
				Regenerate();
		}
		
		/// <summary>
		/// Works on copies so that nulls can be removed from points and from every segment's
		/// connections while looping; it returns the number removed and logs only when that is
		/// above zero.
		/// </summary>
		public int RemoveDeadConnections() {
			int collected = 0;
			
			// Clean points
			foreach(ConnectionPoint p in points.ToArray()) {
				if (p == null) {
					points.RemoveAt(points.IndexOf(p));
					collected++;
				}
			}
			
			// Clean segments
			foreach(MeshSegment s in segments) {
				foreach(ConnectionPoint p in s.connections.ToArray()) {
					if(p == null) {
						s.connections.RemoveAt(s.connections.IndexOf(p));
						collected++;
					}
				}
			}
			
			if(collected > 0)
				Debug.Log("Removed " + collected + " dead connections.");
			return collected;
		}
		
		void OnDrawGizmosSelected() {
			if (showTerrainDebug) {
				Gizmos.color = Color.blue*0.6f;
				// Reads debugTris in groups of six and draws entries 0, 2 and 4 as a blue triangle
				// and entries 1, 3 and 5 as a red one, so the count must be a multiple of six.
				for(int i=0; i<debugTris.Count; i+=6) {
					Gizmos.color = Color.blue*0.6f;
					Gizmos.DrawLine(debugTris[i],debugTris[i+2]);
					Gizmos.color = Color.red*0.6f;
					Gizmos.DrawLine(debugTris[i+1],debugTris[i+3]);
					Gizmos.color = Color.blue*0.6f;
					Gizmos.DrawLine(debugTris[i+2],debugTris[i+4]);
					Gizmos.color = Color.red*0.6f;
					Gizmos.DrawLine(debugTris[i+3],debugTris[i+5]);
					Gizmos.color = Color.blue*0.6f;
					Gizmos.DrawLine(debugTris[i+4],debugTris[i]);
					Gizmos.color = Color.red*0.6f;
					Gizmos.DrawLine(debugTris[i+5],debugTris[i+1]);
				}
			}

			if (showRoadDebug) {
				foreach (MeshSegment m in segments) {
					Gizmos.color = Color.yellow;
					m.DrawCurveGizmos();
				}
			
				if (activePoint != null) {
					// The point's in-handle is drawn blue and its out-handle green.
					Gizmos.color = Color.blue;
					activePoint.DrawInGizmo();
					Gizmos.color = Color.green;
					activePoint.DrawOutGizmo();
				}
			}
		}
	}
}
