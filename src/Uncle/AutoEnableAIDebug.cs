/*
 * On Start, broadcasts the serialized debug flags as an AIDebugEvent and enables interaction on
 * the first InputEventSystem found and on the assigned LockCursor. If a last man standing entity
 * is set, it also announces that entity together with the local player.
 */
using Sticky.Utils;
using Sticky.Utils.InputEventSystem;
using UnityEngine;

namespace Uncle {
    public class AutoEnableAIDebug : MonoBehaviour {
        [SerializeField] private bool showViewingCone = false;
        [SerializeField] private bool showSuspicion = false;
        [SerializeField] private bool showState = false;
        [SerializeField] private Entity lastManStanding;
        [SerializeField] private LockCursor lockCursor;

        protected void Start() {
            GlobalEvents.Invoke(new AIDebugEvent(showViewingCone, showSuspicion, showState));

            FindObjectOfType<InputEventSystem>().EnableInteraction();

            if(lastManStanding != null) {
                GlobalEvents.Invoke(new LastManStandingSpawnedEvent(lastManStanding, EntityUtils.GetLocalPlayer()));
            }

            lockCursor.EnableInteraction();
        }
    }
}
