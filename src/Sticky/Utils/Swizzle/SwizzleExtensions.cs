/*
 * Reorders Vector3 components: x0z zeroes y to flatten onto the ground plane, and xz drops y.
 */
using UnityEngine;

namespace Sticky.Utils.Swizzle
{
    public static class SwizzleExtensions
    {
        public static Vector3 x0z(this Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }

        public static Vector2 xz(this Vector3 v)
        {
            return new Vector2(v.x, v.z);
        }
    }
}
