/*
 * Pushes the configured popup layer onto the registered flow layer stack whenever Escape, or the
 * Android back button, is pressed while interaction is enabled.
 */
using Sticky.Utils.Flow;
using UnityEngine;

namespace Uncle
{
    public class AndroidExitConfirmation : MonoBehaviour, IInteractive, ILayerStackInteractor
    {
        [SerializeField]
        private FlowLayer popupLayer;

        protected FlowLayerStack flowLayerStack;

        public bool IsInteractive { get; private set; }

        protected void Update()
        {
            if (!IsInteractive)
                return;

            if (!Input.GetKeyDown(KeyCode.Escape))
                return;

            // RegisterFlowLayerStack must have run before interaction is enabled, or this push
            // dereferences a null stack.
            flowLayerStack.PushLayer(popupLayer);
        }

        public virtual void RegisterFlowLayerStack(FlowLayerStack flowLayerStack)
        {
            this.flowLayerStack = flowLayerStack;
        }

        public void EnableInteraction()
        {
            IsInteractive = true;
        }


        public void DisableInteraction()
        {
            IsInteractive = false;
        }
    }
}
