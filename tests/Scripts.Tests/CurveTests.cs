using Sticky.Utils.Curves;
using UnityEngine;
using Xunit;

namespace Scripts.Tests
{
    public class CurveTests : EngineTest
    {
        private static CurveObject MakeCurve(Vector3 at, Quaternion rotation, params Vector3[] points)
        {
            var curve = new GameObject("Path").AddComponent<CurveObject>();
            curve.transform.position = at;
            curve.transform.rotation = rotation;
            curve.points.Add(new CurveControlPoint(points[0], Vector3.forward));
            for (int i = 1; i < points.Length; i++)
                curve.points.Add(new CurveControlPoint(points[i], points[i] - points[i - 1]));
            return curve;
        }

        private static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void PlacedPointsGiveAWorldSpaceCurveThatFlipsBack()
        {
            // Local (0,0,0) -> (0,0,10) straight, then a bend to (10,0,10); turned 90 degrees and moved.
            var curve = MakeCurve(new Vector3(5, 0, 0), Quaternion.Euler(0, 90, 0), Vector3.zero, new Vector3(0, 0, 10), new Vector3(10, 0, 10));

            Near(new Vector3(5, 0, 0), curve.Evaluate(0));
            Near(new Vector3(15, 0, -10), curve.curveDestination);
            Near(Vector3.right, curve.Derivative(0.1f).normalized);
            Assert.InRange(curve.length, 20f, 23.7f);
            float time;
            Near(new Vector3(10, 0, 0), curve.ClosestPointOnCurveBinary(new Vector3(10, 0, 3), 10, out time));
            Bounds box = curve.Boundingbox(20);
            Near(new Vector3(5, 0, -10), box.min);
            Assert.InRange(box.max.x, 15f, 17f);

            ICurve flipped = curve.Flipped();
            Near(curve.curveDestination, flipped.Evaluate(0));
            Near(curve.Evaluate(0.3f), flipped.Evaluate(0.7f));
            Near(-curve.Derivative(0.3f), flipped.Derivative(0.7f));
        }

        [Fact]
        public void ClosedCurveFlipsFromItsFirstPoint()
        {
            var curve = MakeCurve(Vector3.zero, Quaternion.identity, Vector3.zero, new Vector3(0, 0, 10), new Vector3(10, 0, 10));
            curve.circle = true;

            ICurve flipped = curve.Flipped();

            Near(Vector3.zero, flipped.Evaluate(0));
            Near(curve.Evaluate(0.2f), flipped.Evaluate(0.8f));
        }

        [Fact]
        public void EditsReshapeTheCurveAtOnce()
        {
            var curve = MakeCurve(Vector3.zero, Quaternion.identity, Vector3.zero, new Vector3(0, 0, 10), new Vector3(10, 0, 10));
            curve.Evaluate(0);

            curve.Invert();
            Near(new Vector3(10, 0, 10), curve.Evaluate(0));
            curve.Center();
            Near(new Vector3(-10, 0, -20) / 3f, curve.Evaluate(1));
            curve.AddAfter(curve.points[2]);
            Near(new Vector3(-10, 0, 10) / 3f, curve.Evaluate(1));
            curve.Delete(curve.points[0]);
            Near(new Vector3(-10, 0, 10) / 3f, curve.Evaluate(0));
            curve.transform.localScale = new Vector3(3, 1, 1);
            curve.Scale();
            Near(new Vector3(-10, 0, 10 / 3f), curve.Evaluate(0));
        }

        [Fact]
        public void PointsAddedToAnEmptyCurveStartAtTheObjectAlongItsForward()
        {
            var curve = MakeCurve(new Vector3(5, 0, 0), Quaternion.Euler(0, 90, 0), Vector3.zero);
            curve.points.Clear();

            curve.AddAfter(null);
            curve.AddAfter(null);

            Near(new Vector3(5, 0, 0), curve.Evaluate(0));
            Near(new Vector3(15, 0, 0), curve.Evaluate(1));
            Near(Vector3.right, curve.Derivative(0).normalized);
        }

        [Fact]
        public void LineClampsTheClosestPointButNotItsTime()
        {
            var line = new Line(Vector3.zero, new Vector3(10, 0, 0));
            float time;

            Near(new Vector3(10, 0, 0), line.ClosestPointOnCurve(new Vector3(15, 3, 0), 1, out time));
            Assert.Equal(1.5f, time, 3);
            Near(new Vector3(10, 0, 0), line.Flipped().Evaluate(0));
            Near(new Vector3(10, 0, 0), line.Boundingbox(1).max);
        }

        [Fact]
        public void StoredPiecesGiveTheSameCurveBack()
        {
            var go = new GameObject("Cache");
            var bezier = new Bezier(Vector3.zero, new Vector3(0, 0, 4), new Vector3(6, 0, 10), new Vector3(10, 0, 10));
            var line = new Line(Vector3.zero, new Vector3(0, 3, 4));

            ICurve storedBezier = BezierData.Create(bezier, go).ToCurve();
            ICurve storedLine = LineData.Create(line, go).ToCurve();

            Near(bezier.Evaluate(0.4f), storedBezier.Evaluate(0.4f));
            Near(bezier.Derivative(0.4f), storedBezier.Derivative(0.4f));
            Assert.Equal(bezier.length, storedBezier.length);
            Near(line.Evaluate(0.4f), storedLine.Evaluate(0.4f));
            Assert.Equal(5f, storedLine.length);
        }
    }
}
