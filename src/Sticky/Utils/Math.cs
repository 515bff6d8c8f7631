using UnityEngine;

namespace Sticky.Utils
{
    public static class Math
    {
        private const float sqrEpsilon = 0.000001f;

        /// <summary>
        /// A box with min at +infinity and max at -infinity: the first Encapsulate makes it that point.
        /// </summary>
        public static Bounds GetEmptyBox()
        {
            return new Bounds(Vector3.zero, Vector3.one * float.NegativeInfinity);
        }

        /// <summary>
        /// Wraps index into 0..count-1, negatives too: Cycle(-1, 4) is 3.
        /// </summary>
        public static int Cycle(int index, int count)
        {
            return ((index % count) + count) % count;
        }

        public static bool ApproximatelyEqual(Vector3 a, Vector3 b)
        {
            return (a - b).sqrMagnitude < sqrEpsilon;
        }

        /// <summary>
        /// Where the line from a through aCtrl meets the line from b through bCtrl: the middle of
        /// their closest points, or the middle of a and b when the lines are parallel.
        /// </summary>
        public static Vector3 FindIntersect(Vector3 a, Vector3 aCtrl, Vector3 b, Vector3 bCtrl)
        {
            Vector3 u = aCtrl - a;
            Vector3 v = bCtrl - b;
            Vector3 w = a - b;
            float uu = Vector3.Dot(u, u);
            float uv = Vector3.Dot(u, v);
            float vv = Vector3.Dot(v, v);
            float uw = Vector3.Dot(u, w);
            float vw = Vector3.Dot(v, w);
            float denominator = uu * vv - uv * uv;
            if (denominator <= sqrEpsilon * uu * vv)
                return (a + b) * 0.5f;
            float s = (uv * vw - vv * uw) / denominator;
            float t = (uu * vw - uv * uw) / denominator;
            return (a + u * s + b + v * t) * 0.5f;
        }

        public static Vector3 FlattenY(Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }

        public static Vector3 FlattenZ(Vector3 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        /// <summary>
        /// The angle in degrees from from to to, negative when their cross product points away from axis.
        /// </summary>
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            float angle = Vector3.Angle(from, to);
            return Vector3.Dot(axis, Vector3.Cross(from, to)) < 0f ? -angle : angle;
        }

        /// <summary>
        /// Moves the angle from towards to by the fraction t along the shorter way round; the
        /// result lies in -180..180.
        /// </summary>
        public static float LerpSignedAngle(float from, float to, float t)
        {
            return WrapAngle(from + WrapAngle(to - from) * Mathf.Clamp01(t));
        }

        private static float WrapAngle(float angle)
        {
            angle %= 360f;
            if (angle > 180f)
                angle -= 360f;
            else if (angle <= -180f)
                angle += 360f;
            return angle;
        }
    }
}
