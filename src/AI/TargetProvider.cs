/*
 * Adds a nullable world position to move towards. Null means there is no target.
 */
using UnityEngine;

namespace AI {
    public abstract class TargetProvider : MoveTargetProvider {
        public abstract Vector3? Target { get; }
    }
}
