/*
 * An abstract Unity component base class declaring no members of its own.
 */
using UnityEngine;

namespace AI {
    public abstract class MoveTargetProvider : MonoBehaviour {
    }
}
