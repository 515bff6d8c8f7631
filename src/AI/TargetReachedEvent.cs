using UnityEngine;

namespace AI {
    public class TargetReachedEvent {
    }
}
