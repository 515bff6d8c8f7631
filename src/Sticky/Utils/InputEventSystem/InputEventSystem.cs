using UnityEngine;

namespace Sticky.Utils.InputEventSystem
{
    /// <summary>
    /// The input of the scene; it takes input only while interactive.
    /// </summary>
    public class InputEventSystem : MonoBehaviour, IInteractive
    {
        public bool IsInteractive { get; private set; }

        public void EnableInteraction()
        {
            this.IsInteractive = true;
        }

        public void DisableInteraction()
        {
            this.IsInteractive = false;
        }
    }
}
