/*
 * Base for custom cutscene steps: groups call Execute on enable, Revert on disable.
 */
using UnityEngine;

namespace Sticky.Utils
{
    public abstract class CutsceneCommand : MonoBehaviour
    {
        public abstract void Execute();

        public abstract void Revert();
    }
}
