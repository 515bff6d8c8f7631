/*
 * Builds a four-point closed road in memory and tests mesh and collider generation, route finding
 * and node deletion on it. BuildLoop links each segment to its two points in both directions,
 * through points[i].segmentB and points[i+1].segmentA, so a test can open the loop by clearing one
 * link on each side. Built counts generated objects by name under meshRoot. Same compares
 * positions within a 0.01 tolerance because curve end points are computed values.
 */
using System.Collections.Generic;
using System.Linq;
using Sticky.Utils.Curves;
using Sticky.Utils.RoadGenerator;
using UnityEngine;
using Xunit;

namespace Scripts.Tests
{
    public class RoadTests : EngineTest
    {
        /// <summary>
        /// The four corners lie on a circle of radius 10 around the origin in the XZ plane, one at
        /// each quarter turn.
        /// </summary>
        private static readonly Vector3[] corners = { new Vector3(0, 0, -10), new Vector3(10, 0, 0), new Vector3(0, 0, 10), new Vector3(-10, 0, 0) };

        // A loop of four points, each facing the next, joined by four straight-segment pieces.
        private static Road BuildLoop()
        {
            var road = new GameObject("Road").AddComponent<Road>();
            road.definition.meshRoot = new GameObject("Meshes");
            road.definition.colliderWidth = 6f;
            road.definition.colliderHeight = 2f;
            Transform dump = road.GetDumpObject("__RoadInternal");
            for (int i = 0; i < corners.Length; i++)
            {
                var point = new GameObject("Point" + i).AddComponent<ConnectionPoint>();
                point.transform.parent = dump;
                point.transform.position = corners[i];
                // Each point faces along the circle. For i = 0 the forward direction is +X at
                // (0,0,-10); for i = 1 that direction is rotated by -90 degrees about Y, giving +Z
                // at (10,0,0).
                point.transform.rotation = Quaternion.LookRotation(Quaternion.Euler(0, -90 * i, 0) * Vector3.right);
                road.points.Add(point);
            }
            for (int i = 0; i < corners.Length; i++)
            {
                var segment = new GameObject("Segment" + i).AddComponent<MeshSegment>();
                segment.gameObject.AddComponent<StraightSegmentGenerator>();
                segment.transform.parent = dump;
                segment.road = road;
                segment.connections.Add(road.points[i]);
                // The modulo closes the loop, so segment 3 runs from point 3 back to point 0.
                segment.connections.Add(road.points[(i + 1) % corners.Length]);
                road.points[i].segmentB = segment;
                road.points[(i + 1) % corners.Length].segmentA = segment;
                road.segments.Add(segment);
            }
            return road;
        }

        private static List<GameObject> Built(Road road, string name)
        {
            // GetComponentsInChildren also returns meshRoot itself and, by default, only active
            // objects; names must match exactly.
            return road.definition.meshRoot.GetComponentsInChildren<Transform>().Select(t => t.gameObject).Where(g => g.name == name).ToList();
        }

        private static bool Same(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude < 0.01f;
        }

        [Fact]
        public void RegenerateBuildsMeshesAndCollidersOfTheirOwnSize()
        {
            var road = BuildLoop();

            road.Regenerate();

            // The loop has four segments, so there is one mesh object and one collider object for
            // each.
            List<GameObject> meshes = Built(road, "Curved Segment"), colliders = Built(road, "Curved Collider");
            Assert.Equal(4, meshes.Count);
            Assert.Equal(4, colliders.Count);
            Vector3[] top = meshes[0].GetComponent<MeshFilter>().sharedMesh.vertices;
            Vector3[] slab = colliders[0].GetComponent<MeshCollider>().sharedMesh.vertices;
            // The first segment starts at z = -10. The visible mesh reaches 4 beyond that, while
            // the collider slab must reach -16 and drop to y = -2, the negative of colliderHeight,
            // so the collider follows its own width and height.
            Assert.Equal(-14f, top.Min(v => v.z), 2);
            Assert.Equal(-16f, slab.Min(v => v.z), 2);
            Assert.Equal(-2f, slab.Min(v => v.y), 2);
            Assert.NotEmpty(colliders[0].GetComponent<MeshCollider>().sharedMesh.triangles);
        }

        [Fact]
        public void RoutesGoRoundTheLoopBackToTheirStart()
        {
            var road = BuildLoop();

            // The query point is 1 away from corner 0 in both X and Z, yet the route must start
            // exactly at corner 0.
            List<ICurve> single = road.GetSingleCurve(new Vector3(1, 0, -9), true);
            List<ICurve> extremes = road.GetCurveExtremes(corners[0]);
            List<ICurve> all = road.GetAllCurves();

            Assert.Equal(4, single.Count);
            Assert.True(Same(corners[0], single[0].curveOrigin) && Same(corners[0], single[3].curveDestination));
            // Each curve must start where the previous one ends.
            for (int i = 1; i < single.Count; i++)
                Assert.True(Same(single[i - 1].curveDestination, single[i].curveOrigin));
            // Every extreme curve is closed, starting and ending at corner 0, and the first one
            // spans the whole loop, so its length equals the sum of the four single curves.
            Assert.All(extremes, c => Assert.True(Same(corners[0], c.Evaluate(0)) && Same(corners[0], c.Evaluate(1))));
            Assert.Equal(single.Sum(c => c.length), extremes[0].length, 3);
            foreach (var segment in road.segments)
                Assert.Contains(all, c => Same(segment.connections[0].position, c.curveOrigin) && Same(segment.connections[1].position, c.curveDestination));
        }

        [Fact]
        public void AnOpenRoadHasNoRouteBackToItsStart()
        {
            var road = BuildLoop();
            // Unlinking segment 3 at both ends and removing it from the list turns the loop into
            // an open chain.
            road.points[3].segmentB = road.points[0].segmentA = null;
            road.segments.RemoveAt(3);

            Assert.Empty(road.GetSingleCurve(corners[0], true));
        }

        [Fact]
        public void DeletingANodeTakesItsSegmentsAndDeadLinksAreCleared()
        {
            var road = BuildLoop();
            var other = new GameObject("Other road").AddComponent<Road>();
            road.AddConnection(other);
            road.Regenerate();

            // Point 2 touches segments 1 and 2, so both are removed with it, along with their
            // built meshes.
            road.DeleteNode(road.points.First(p => p.name == "Point2"));

            Assert.Equal(3, road.points.Count);
            Assert.Equal(2, road.segments.Count);
            Assert.Equal(2, Built(road, "Curved Segment").Count);
            // Destroying a point outside DeleteNode leaves dangling references.
            // RemoveDeadConnections reports 2 removals here, while the link to the other road,
            // which AddConnection made on both sides, survives.
            Object.DestroyImmediate(road.points.First(p => p.name == "Point1").gameObject);
            Assert.Equal(2, road.RemoveDeadConnections());
            Assert.Equal(new[] { road }, other.connections);
            // RemoveConnection also clears the other road's side of the link.
            road.RemoveConnection(other);
            Assert.Empty(other.connections);
        }
    }
}
