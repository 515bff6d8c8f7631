/*
 * Component snapshots of curve segments: Create copies a Bezier's or Line's values, including the
 * cached length and the fp and q fields, onto a new component of a GameObject, and ToCurve builds
 * an equivalent curve from them, passing the stored length back in.
 */
using UnityEngine;

namespace Sticky.Utils.Curves
{
    /// <summary>
    /// This peculiar data structure is here so that the heavy table data doesn't need to be serialized, but computed.
    /// </summary>
    public class BezierData : CurveCache.CurvePiece
    {
        public Vector3 origin, destination, controlPoint1, controlPoint2;
        public float len;
        public Vector3 fp1, fp2;
        public Vector3 q0, q1, q2;

        public override ICurve ToCurve()
        {
            // Arguments follow the ten-argument Bezier order: both ends, both control points, then
            // the cached values; Create and ToCurve must handle the same fields.
            return new Bezier(origin, destination, controlPoint1, controlPoint2, len, fp1, fp2, q0, q1, q2);
        }

        public static BezierData Create(Bezier bezier, GameObject obj)
        {
            var data = obj.AddComponent<BezierData>();
            data.origin = bezier.origin;
            data.destination = bezier.destination;
            data.controlPoint1 = bezier.controlPoint1;
            data.controlPoint2 = bezier.controlPoint2;
            data.len = bezier.length;
            data.fp1 = bezier.fp1;
            data.fp2 = bezier.fp2;
            data.q0 = bezier.q0;
            data.q1 = bezier.q1;
            data.q2 = bezier.q2;
            return data;
        }
    }

    public class LineData : CurveCache.CurvePiece
    {
        public Vector3 origin, destination;
        public float len;

        public override ICurve ToCurve()
        {
            // Uses Line's cloning constructor, so the stored len is kept as is.
            return new Line(origin, destination, len);
        }

        public static LineData Create(Line line, GameObject go)
        {
            var data = go.AddComponent<LineData>();
            data.origin = line.origin;
            data.destination = line.destination;
            data.len = line.length;
            return data;
        }
    }
}
