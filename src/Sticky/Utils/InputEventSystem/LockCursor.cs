/*
 * Ties the mouse cursor to interaction. Enabling locks and hides the cursor, disabling frees and
 * shows it, and IsInteractive records which call came last.
 */
using UnityEngine;

namespace Sticky.Utils.InputEventSystem
{
    /// <summary>
    /// Locks and hides the mouse cursor while interactive.
    /// </summary>
    public class LockCursor : MonoBehaviour, IInteractive
    {
        public bool IsInteractive { get; private set; }

        public void EnableInteraction()
        {
            this.IsInteractive = true;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        public void DisableInteraction()
        {
            this.IsInteractive = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }
}
