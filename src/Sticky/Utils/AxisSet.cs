/*
 * Holds three direction vectors as one immutable value. Nothing checks that they are orthogonal or
 * normalized.
 */
using UnityEngine;

namespace Sticky.Utils
{
    public struct AxisSet
    {
        public Vector3 Right { get; }
        public Vector3 Up { get; }
        public Vector3 Forward { get; }

        public AxisSet(Vector3 right, Vector3 up, Vector3 forward)
        {
            this.Right = right;
            this.Up = up;
            this.Forward = forward;
        }
    }
}
