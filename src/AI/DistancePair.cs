/*
 * Holds an unordered pair of components, for use as a key in hashed collections.
 */
using UnityEngine;

namespace AI {
    /// <summary>
    /// Two components whose distance is tracked; the order does not matter.
    /// </summary>
    public class DistancePair {
        private readonly Component a;
        private readonly Component b;

        public DistancePair(Component a, Component b) {
            this.a = a;
            this.b = b;
        }

        public bool Contains(Component component) {
            return this.a == component || this.b == component;
        }

        /// <summary>
        /// Returns the partner of the given component. A component that is not in the pair gets a
        /// back.
        /// </summary>
        public Component Other(Component component) {
            return this.a == component ? this.b : this.a;
        }

        /// <summary>
        /// The comparison ignores order, so (x, y) equals (y, x).
        /// </summary>
        public override bool Equals(object obj) {
            var other = obj as DistancePair;
            return other != null && other.Contains(this.a) && other.Contains(this.b);
        }

        /// <summary>
        /// XOR is commutative, so both orders hash alike and stay consistent with Equals.
        /// </summary>
        public override int GetHashCode() {
            return this.a.GetHashCode() ^ this.b.GetHashCode();
        }
    }
}
