/*
 * Holds a cubic Bezier curve with cached factors. It finds its arc length by Gauss-Legendre
 * quadrature over the derivative, maps a fraction of length to a time by Newton steps, and finds
 * closest points by sampling. The first constructor derives fp, q and the length from the four
 * points. The second restores all of them as given. Nothing recomputes the cached values when the
 * public fields change later.
 */
using UnityEngine;

namespace Sticky.Utils.Curves
{
    /// <summary>
    /// Cubic Bezier. fp1 and fp2 are the inner control points times three (their Bernstein
    /// factor), q0, q1 and q2 the control points of the derivative, a quadratic Bezier.
    /// </summary>
    public class Bezier : ICurve
    {
        /// <summary>
        /// Five-point Gauss-Legendre nodes on [-1, 1]. The weights below sum to about 2, the width
        /// of that interval.
        /// </summary>
        private static readonly float[] gaussNodes = { 0f, -0.5384693f, 0.5384693f, -0.9061798f, 0.9061798f };
        private static readonly float[] gaussWeights = { 0.5688889f, 0.4786287f, 0.4786287f, 0.2369269f, 0.2369269f };
        /// <summary>
        /// The arc length is integrated over this many equal pieces of the time range, with five
        /// samples each.
        /// </summary>
        private const int lengthSteps = 4;
        /// <summary>
        /// Number of intervals in the coarse scan, so it checks 17 times from 0 to 1.
        /// </summary>
        private const int coarseSamples = 16;

        public Vector3 origin, destination, controlPoint1, controlPoint2;
        public Vector3 fp1, fp2;
        public Vector3 q0, q1, q2;
        /// <summary>
        /// The total arc length, computed once at construction.
        /// </summary>
        private float len;

        public Bezier(Vector3 origin, Vector3 controlPoint1, Vector3 controlPoint2, Vector3 destination)
        {
            this.origin = origin;
            this.destination = destination;
            this.controlPoint1 = controlPoint1;
            this.controlPoint2 = controlPoint2;
            // Evaluate's Bernstein terms for the inner points carry a factor of 3, so it is folded
            // in here.
            fp1 = controlPoint1 * 3f;
            fp2 = controlPoint2 * 3f;
            // The derivative of a cubic Bezier is a quadratic Bezier whose control points are
            // three times the differences of neighbouring points.
            q0 = (controlPoint1 - origin) * 3f;
            q1 = (controlPoint2 - controlPoint1) * 3f;
            q2 = (destination - controlPoint2) * 3f;
            // This needs q0, q1 and q2 to be set first, because ArcLength evaluates Derivative.
            len = ArcLength(1f);
        }

        /// <summary>
        /// Restores a saved Bezier as it was, without computing anything.
        /// </summary>
        public Bezier(Vector3 origin, Vector3 destination, Vector3 controlPoint1, Vector3 controlPoint2, float length, Vector3 fp1, Vector3 fp2, Vector3 q0, Vector3 q1, Vector3 q2)
        {
            this.origin = origin;
            this.destination = destination;
            this.controlPoint1 = controlPoint1;
            this.controlPoint2 = controlPoint2;
            this.len = length;
            this.fp1 = fp1;
            this.fp2 = fp2;
            this.q0 = q0;
            this.q1 = q1;
            this.q2 = q2;
        }

        public float length { get { return len; } }

        public Vector3 curveOrigin { get { return origin; } }

        public Vector3 curveDestination { get { return destination; } }

        public Vector3 Evaluate(float time)
        {
            float mt = 1f - time;
            // Time 0 gives origin and time 1 gives destination. At time 0.5 the result is origin/8
            // + 3·cp1/8 + 3·cp2/8 + destination/8.
            return origin * (mt * mt * mt) + fp1 * (mt * mt * time) + fp2 * (mt * time * time) + destination * (time * time * time);
        }

        public Vector3 Derivative(float time)
        {
            float mt = 1f - time;
            // These are the quadratic Bernstein weights (1-t)², 2(1-t)t and t².
            return q0 * (mt * mt) + q1 * (2f * mt * time) + q2 * (time * time);
        }

        /// <summary>
        /// Arc length from 0 to time (Gauss-Legendre over lengthSteps pieces).
        /// </summary>
        private float ArcLength(float time)
        {
            // Example: a straight curve from (0,0,0) to (3,0,0) with control points (1,0,0) and
            // (2,0,0) has speed 3 everywhere. With time 1, step is 0.25 and each piece sums 3·2 =
            // 6. Four pieces give 24, and 24·0.125 = 3.
            float step = time / lengthSteps;
            float sum = 0f;
            for (int i = 0; i < lengthSteps; i++)
            {
                float mid = step * (i + 0.5f);
                for (int j = 0; j < gaussNodes.Length; j++)
                {
                    // Each node x in [-1, 1] maps to mid + x·step/2 within its piece.
                    sum += gaussWeights[j] * Derivative(mid + gaussNodes[j] * step * 0.5f).magnitude;
                }
            }
            // The step/2 factor rescales the weights from the width 2 of [-1, 1] to the piece's
            // width.
            return sum * step * 0.5f;
        }

        /// <summary>
        /// The time at which the arc length is s times the length: Newton steps from time = s.
        /// </summary>
        public float Reparameterize(float s, int iterations)
        {
            // Starting at time = s is exact when the speed is constant.
            float time = s;
            for (int i = 0; i < iterations; i++)
            {
                float speed = Derivative(time).magnitude;
                // At zero speed the Newton step would divide by zero, so the current time is kept.
                if (speed <= 0f)
                    break;
                // This is Newton's method on ArcLength(t) − s·len, whose slope is the speed. Each
                // step recomputes the arc length from 0, and the clamp keeps the time in [0, 1].
                time = Mathf.Clamp01(time - (ArcLength(time) - s * len) / speed);
            }
            return time;
        }

        /// <summary>
        /// Linear scan of iterations + 1 evenly spaced times.
        /// </summary>
        public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time)
        {
            // Values of 1 or less become 1, which samples only times 0 and 1. With iterations 4,
            // it checks 0, 0.25, 0.5, 0.75 and 1.
            int samples = iterations > 1 ? iterations : 1;
            float best = float.PositiveInfinity;
            time = 0f;
            for (int i = 0; i <= samples; i++)
            {
                float t = (float)i / samples;
                float d = (Evaluate(t) - v).sqrMagnitude;
                // The comparison is strict, so on a tie the earliest time is kept.
                if (d < best)
                {
                    best = d;
                    time = t;
                }
            }
            return Evaluate(time);
        }

        /// <summary>
        /// A coarse scan, then iterations halvings of the step around the best time.
        /// </summary>
        public Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time)
        {
            // The coarse scan leaves the best time within one step of 1/16 of the true closest
            // time.
            Vector3 point = ClosestPointOnCurve(v, coarseSamples, out time);
            float best = (point - v).sqrMagnitude;
            float step = 1f / coarseSamples;
            for (int i = 0; i < iterations; i++)
            {
                // The step halves before probing, so the first probes are ±1/32. For example, a
                // coarse best of 0.5 probes 0.46875 and 0.53125.
                step *= 0.5f;
                // Both probes are taken around the same centre, even if the first probe already
                // moved time.
                float centre = time;
                for (int side = -1; side <= 1; side += 2)
                {
                    // Clamping keeps the probes in [0, 1]. At an end, one probe lands on the end
                    // itself.
                    float t = Mathf.Clamp01(centre + side * step);
                    Vector3 p = Evaluate(t);
                    float d = (p - v).sqrMagnitude;
                    if (d < best)
                    {
                        best = d;
                        time = t;
                        point = p;
                    }
                }
            }
            return point;
        }

        public ICurve Flipped()
        {
            // Reversing the points traces the same path backwards, and the first constructor
            // recomputes the cached values.
            return new Bezier(destination, controlPoint2, controlPoint1, origin);
        }

        /// <summary>
        /// The ends plus iterations evenly spaced samples.
        /// </summary>
        public Bounds Boundingbox(int iterations)
        {
            // Only the ends and the sampled points are enclosed. With iterations 3, the samples
            // are at times 0.25, 0.5 and 0.75.
            Bounds b = Math.GetEmptyBox();
            b.Encapsulate(origin);
            b.Encapsulate(destination);
            for (int i = 1; i < iterations + 1; i++)
            {
                b.Encapsulate(Evaluate(i / (iterations + 1f)));
            }
            return b;
        }

        public void DrawGizmos(int density)
        {
            Vector3 last = origin;
            // The curve is drawn as density straight segments. A density of 0 draws nothing.
            for (int i = 1; i <= density; i++)
            {
                Vector3 next = Evaluate((float)i / density);
                Gizmos.DrawLine(last, next);
                last = next;
            }
        }
    }
}
