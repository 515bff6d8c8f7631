/*
 * Decides which popup layer to push after an unlock code is entered, by collecting three global
 * events into two flags. UnlockCodeSuccessful stores the unlocked item's name in the
 * UnlockMessageService and marks success, and UnlockValidCodeEvent marks the code as valid.
 * UnlockCodeEnteredEvent starts a coroutine that waits one frame and then pushes the success
 * layer, the fail layer, or nothing. The flow layer stack must be registered through
 * RegisterFlowLayerStack before any code is entered.
 */
using UnityEngine;
using System.Collections;
using Sticky.Utils;
using Sticky.Utils.Services;
using Sticky.Utils.Flow;

namespace Uncle
{
    public class UnlockPopups : MonoBehaviour, ILayerStackInteractor
    {
        [SerializeField]
        FlowLayer successLayer;
        
        [SerializeField]
        FlowLayer failLayer;

        UnlockMessageService unlockMessage;
        UnlockableService unlockableService;
        FlowLayerStack layerStack;

        bool foundSuccessfulPopUp;
        bool validCode;

        protected void OnEnable()
        {
            unlockMessage = ServiceLocator.Instance.Get<UnlockMessageService>();
            unlockableService = ServiceLocator.Instance.Get<UnlockableService>();

            // The flags are reset so results from before a disable cannot carry into the next
            // entry.
            foundSuccessfulPopUp = false;
            validCode = false;

            GlobalEvents.Subscribe<UnlockCodeSuccessful>(SuccessfulUnlock);
            GlobalEvents.Subscribe<UnlockValidCodeEvent>(ValidCode);
            GlobalEvents.Subscribe<UnlockCodeEnteredEvent>(OnCodeEntered);
        }

        protected void OnDisable()
        {
            GlobalEvents.Unsubscribe<UnlockCodeSuccessful>(SuccessfulUnlock);
            GlobalEvents.Unsubscribe<UnlockValidCodeEvent>(ValidCode);
            GlobalEvents.Unsubscribe<UnlockCodeEnteredEvent>(OnCodeEntered);
        }

        public void RegisterFlowLayerStack(FlowLayerStack flowLayerStack)
        {
            layerStack = flowLayerStack;
        }

        void SuccessfulUnlock(UnlockCodeSuccessful evt)
        {
            IUnlockable unlock = unlockableService.GetUnlockable(evt.Item);

            unlockMessage.SetUnlockMessage(unlock.UnlockableName.value.Value);

            foundSuccessfulPopUp = true;
        }

        void ValidCode(UnlockValidCodeEvent evt)
        {
            validCode = true;
        }

        void OnCodeEntered(UnlockCodeEnteredEvent evt)
        {
            StartCoroutine(DelayedPushLayer());
        }

        IEnumerator DelayedPushLayer()
        {
            // Waiting one frame lets success and validity events raised later in the same frame
            // set their flags before the choice is made.
            yield return null;
            if (foundSuccessfulPopUp)
            {
                layerStack.PushLayer(successLayer);
                foundSuccessfulPopUp = false;
                validCode = false;
            }
            else
            {
                // A valid code with no success event pushes no layer at all; only unrecognised
                // codes show the fail layer.
                if (!validCode)
                {
                    layerStack.PushLayer(failLayer);
                }
                foundSuccessfulPopUp = false;
                validCode = false;
            }
        }
    }
}
