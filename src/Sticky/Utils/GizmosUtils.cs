/*
 * Draws arcs and circles in the XZ plane with Gizmos as 32 straight segments, rotating an offset
 * vector about world up around the center.
 */
using UnityEngine;

namespace Sticky.Utils
{
    public static class GizmosUtils
    {
        private const int SEGMENTS = 32;

        public static void DrawCircleXZ(Vector3 center, float radius)
        {
            // A full circle of the given radius; its first point lies directly behind the center.
            DrawArcXZ(center, Vector3.forward * radius, 1f);
        }

        public static void DrawArcXZ(Vector3 center, Vector3 forward, float fraction)
        {
            // Half the swept angle: fraction 1 gives 180, so the arc runs from -180 to 180 degrees
            // around forward; fraction 0.25 gives a 90-degree arc centered on forward, and each
            // segment spans 2 * half / 32 degrees.
            var half = 180f * fraction;
            var previous = center + Quaternion.AngleAxis(-half, Vector3.up) * forward;
            for (int i = 1; i <= SEGMENTS; i++)
            {
                var next = center + Quaternion.AngleAxis(-half + 2f * half * i / SEGMENTS, Vector3.up) * forward;
                Gizmos.DrawLine(previous, next);
                previous = next;
            }
        }
    }
}
