/*
 * Holds the squared distance between two transforms. ToString prints its square root, which is the
 * actual distance.
 */
using UnityEngine;

namespace AI {
    public class DistanceResult {
        public float sqrDistance;
        public Transform transA;
        public Transform transB;

        public override string ToString() {
            return this.transA.name + " - " + this.transB.name + ": " + Mathf.Sqrt(this.sqrDistance);
        }
    }
}
