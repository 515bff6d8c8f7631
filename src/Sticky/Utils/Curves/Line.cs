/*
 * Straight segment between two points as an ICurve: parameter 0 to 1 interpolates linearly from
 * origin to destination, and the length is computed once, at construction.
 */
using UnityEngine;

namespace Sticky.Utils.Curves
{
    public class Line : ICurve
    {
        public Vector3 origin, destination;
        /// <summary>
        /// Cached length; it is not updated if origin or destination are reassigned later.
        /// </summary>
        private float len;

        public Line(Vector3 org, Vector3 dest)
        {
            origin = org;
            destination = dest;
            len = (dest - org).magnitude;
        }

        /// <summary>
        /// This special constructor is for cloning only
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="destination"></param>
        /// <param name="len"></param>
        public Line(Vector3 origin, Vector3 destination, float len)
        {
            this.origin = origin;
            this.destination = destination;
            // len is stored as given, not recomputed from the endpoints.
            this.len = len;
        }

        public float length { get { return len; } }

        public Vector3 curveOrigin { get { return origin; } }

        public Vector3 curveDestination { get { return destination; } }

        /// <summary>
        /// Times outside 0..1 are not clamped and extrapolate along the line.
        /// </summary>
        public Vector3 Evaluate(float time)
        {
            return origin + (destination - origin) * time;
        }


        public Vector3 Derivative(float time)
        {
            return destination - origin;
        }


        /// <summary>
        /// Linear interpolation already moves at constant speed, so the parameter needs no
        /// remapping.
        /// </summary>
        public float Reparameterize(float s, int iterations)
        {
            return s;
        }


        public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time)
        {
            // time is the unclamped projection of v onto the line and only the returned point is
            // clamped: origin (0,0,0), destination (10,0,0) and v (15,3,0) give time 1.5 and point
            // (10,0,0).
            time = -Vector3.Dot(origin - v, destination - origin) / (length * length);
            return origin + (destination - origin) * Mathf.Clamp01(time);
        }

        public Vector3 ClosestPointOnCurve(Vector3 v, int iterations)
        {
            float t;
            return ClosestPointOnCurve(v, iterations, out t);
        }


        public Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time)
        {
            return ClosestPointOnCurve(v, iterations, out time);
        }

        public Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations)
        {
            float t;
            return ClosestPointOnCurveBinary(v, iterations, out t);
        }

        /// <summary>
        /// Two endpoints bound a segment, so iterations is ignored.
        /// </summary>
        public Bounds Boundingbox(int iterations)
        {
            Bounds b = Math.GetEmptyBox();
            b.Encapsulate(origin);
            b.Encapsulate(destination);

            return b;
        }

        public void DrawGizmos(int density)
        {
            Gizmos.color = new Color(0, 1, 0, 1);
            Gizmos.DrawLine(curveOrigin, curveDestination);
        }

        public ICurve Flipped()
        {
            return new Line(destination, origin);
        }

        public static Vector3 ClosestPointOnLineSegment(Vector3 v, Vector3 origin, Vector3 destination, out float time)
        {
            // sqrLength holds the squared distance, so time is the same projection ratio as in
            // the instance method, without needing a Line.
            float sqrLength = (origin - destination).sqrMagnitude;

            time = -Vector3.Dot(origin - v, destination - origin) / sqrLength;
            return origin + (destination - origin) * Mathf.Clamp01(time);
        }

    }
}
