/*
 * Joins ICurve pieces end to end and answers every ICurve query for the whole chain. Locate turns
 * a global time into a piece index and a local time by walking the running sum of piece lengths,
 * and ToTime maps a piece and local time back to global time. Evaluate, Derivative and
 * Reparameterize go through Locate, while ClosestPoint asks each piece and maps the winning answer
 * back through ToTime. Lengths are summed again on every call, so a piece swapped in by
 * ReplaceStraightBeziersByLines changes the time shares at once. curveOrigin, curveDestination,
 * Evaluate, Derivative and Reparameterize index into the list, so they throw on an empty chain.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sticky.Utils.Curves
{
    /// <summary>
    /// A chain of curves. Time 0 to 1 runs over the chain in proportion to the pieces' lengths:
    /// each piece gets the share of time its length has of the whole.
    /// </summary>
    public class CompoundedCurve : ICurve
    {
        /// <summary>
        /// The pieces in chain order; Flipped walks this list backwards.
        /// </summary>
        private List<ICurve> curves;

        public CompoundedCurve()
        {
            curves = new List<ICurve>();
        }

        public CompoundedCurve(List<ICurve> curves)
        {
            // Copies the list, so later Add calls or replacements do not touch the caller's list,
            // although the curve objects themselves are shared.
            this.curves = new List<ICurve>(curves);
        }

        public void Add(ICurve curve)
        {
            curves.Add(curve);
        }

        /// <summary>
        /// Beziers whose control points lie within tolerance of the segment between their ends
        /// become Lines.
        /// </summary>
        public void ReplaceStraightBeziersByLines(float tolerance)
        {
            // Only Bezier pieces are tested; any other piece is left as it is.
            for (int i = 0; i < curves.Count; i++)
            {
                Bezier b = curves[i] as Bezier;
                if (b == null)
                    continue;
                // The segment parameter written to t is not used; only the projected points
                // matter.
                float t;
                Vector3 c1 = Line.ClosestPointOnLineSegment(b.controlPoint1, b.origin, b.destination, out t);
                Vector3 c2 = Line.ClosestPointOnLineSegment(b.controlPoint2, b.origin, b.destination, out t);
                // Both control points must lie within tolerance of their nearest point on the
                // segment from origin to destination; with tolerance 0.01, a control point 0.005
                // off the segment passes.
                if ((c1 - b.controlPoint1).magnitude <= tolerance && (c2 - b.controlPoint2).magnitude <= tolerance)
                {
                    // The Line keeps the same ends, so its neighbours still join it, but its
                    // length can differ from the Bezier's, which shifts the time share of every
                    // piece.
                    curves[i] = new Line(b.origin, b.destination);
                }
            }
        }

        public float length
        {
            get
            {
                // Recomputed on each access, and Locate, ToTime and Derivative all read it, so
                // each query walks every piece's length.
                float sum = 0f;
                foreach (var c in curves)
                    sum += c.length;
                return sum;
            }
        }

        public Vector3 curveOrigin { get { return curves[0].curveOrigin; } }

        public Vector3 curveDestination { get { return curves[curves.Count - 1].curveDestination; } }

        /// <summary>
        /// The piece that holds time, with the time inside it.
        /// </summary>
        private int Locate(float time, out float localTime)
        {
            // Example: pieces of length 2 and 6 and time 0.5 give distance 4; the first piece ends
            // at 2, the second covers up to 8, so the result is index 1 with local time (4 - 2) /
            // 6 = 1/3.
            float distance = time * length;
            float start = 0f;
            for (int i = 0; i < curves.Count; i++)
            {
                float len = curves[i].length;
                // Because the test uses <=, a time exactly on a joint goes to the earlier piece;
                // the last-index clause catches distances past the end, so a time above 1 gives
                // the last piece a local time above 1.
                if (distance <= start + len || i == curves.Count - 1)
                {
                    // A zero-length piece gets local time 0 instead of dividing by zero.
                    localTime = len > 0f ? (distance - start) / len : 0f;
                    return i;
                }
                start += len;
            }
            // Reached only when the chain has no pieces.
            localTime = 0f;
            return 0;
        }

        /// <summary>
        /// Inverse of Locate: with lengths 2 and 6, index 1 and local time 1/3 give (2 + 1/3 * 6) /
        /// 8 = 0.5. A chain of total length 0 always maps to 0.
        /// </summary>
        private float ToTime(int index, float localTime)
        {
            float start = 0f;
            for (int i = 0; i < index; i++)
                start += curves[i].length;
            float total = length;
            return total > 0f ? (start + localTime * curves[index].length) / total : 0f;
        }

        public Vector3 Evaluate(float time)
        {
            float localTime;
            int i = Locate(time, out localTime);
            return curves[i].Evaluate(localTime);
        }

        public Vector3 Derivative(float time)
        {
            float localTime;
            int i = Locate(time, out localTime);
            float len = curves[i].length;
            // Chain rule: a piece covers len / length of the global time, so its local time runs
            // length / len times as fast; with lengths 2 and 6 the first piece's derivative is
            // multiplied by 4.
            return len > 0f ? curves[i].Derivative(localTime) * (length / len) : curves[i].Derivative(localTime);
        }

        /// <summary>
        /// s is located as if it were a time; the piece reparameterizes its local share, and the
        /// result is mapped back to global time.
        /// </summary>
        public float Reparameterize(float s, int iterations)
        {
            float localS;
            int i = Locate(s, out localS);
            return ToTime(i, curves[i].Reparameterize(localS, iterations));
        }

        public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time)
        {
            return ClosestPoint(v, iterations, false, out time);
        }

        public Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time)
        {
            return ClosestPoint(v, iterations, true, out time);
        }

        /// <summary>
        /// Squared distances are compared, and a strict &lt; means the earlier piece wins a tie.
        /// Each piece's time is clamped to [0, 1] before mapping, so the result stays inside that
        /// piece's share. On an empty chain it returns Vector3.zero with time 0.
        /// </summary>
        private Vector3 ClosestPoint(Vector3 v, int iterations, bool binary, out float time)
        {
            Vector3 best = Vector3.zero;
            float bestDistance = float.PositiveInfinity;
            time = 0f;
            for (int i = 0; i < curves.Count; i++)
            {
                float t;
                Vector3 p = binary ? curves[i].ClosestPointOnCurveBinary(v, iterations, out t) : curves[i].ClosestPointOnCurve(v, iterations, out t);
                float d = (p - v).sqrMagnitude;
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = p;
                    time = ToTime(i, Mathf.Clamp01(t));
                }
            }
            return best;
        }

        public ICurve Flipped()
        {
            // Pieces are added in reverse order, each one flipped, so the new chain starts at this
            // chain's destination.
            CompoundedCurve flipped = new CompoundedCurve();
            for (int i = curves.Count - 1; i >= 0; i--)
                flipped.Add(curves[i].Flipped());
            return flipped;
        }

        public Bounds Boundingbox(int iterations)
        {
            // The box grows by encapsulating each piece's box, with the same iteration count for
            // every piece.
            Bounds b = Math.GetEmptyBox();
            foreach (var c in curves)
                b.Encapsulate(c.Boundingbox(iterations));
            return b;
        }

        public void DrawGizmos(int density)
        {
            // Each piece draws itself with the same density.
            foreach (var c in curves)
                c.DrawGizmos(density);
        }
    }
}
