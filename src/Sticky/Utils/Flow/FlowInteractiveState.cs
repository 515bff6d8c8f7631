/*
 * Base node state that holds an event dispatcher and a flow layer stack handed in from outside,
 * plus an interactivity flag that is cleared on each activation. EnableInteraction and
 * DisableInteraction call their hooks only when the flag actually changes, so repeated calls do
 * nothing.
 */
using Sticky.Utils.Nodes;

namespace Sticky.Utils.Flow
{
    [Classification("FLOW")]
    public abstract class FlowInteractiveState : Node, ICommunicant, IInteractive, ILayerStackInteractor
    {
        protected IEventDispatcher communicationChannel;
        public bool IsInteractive { get; private set; }

        protected FlowLayerStack flowLayerStack;

        protected FlowInteractiveState() {}

        public virtual void RegisterFlowLayerStack(FlowLayerStack flowLayerStack)
        {
            this.flowLayerStack = flowLayerStack;
        }

        public virtual void RegisterCommunicationChannel(IEventDispatcher communicationChannel)
        {
            this.communicationChannel = communicationChannel;
        }

        protected override void OnActivate()
        {
            // Cleared before base activation so that code run by base.OnActivate sees the state as
            // not interactive; OnStopInteractivity is not called for this reset.
            IsInteractive = false;

            base.OnActivate();
        }

        public void EnableInteraction()
        {
            if (!IsInteractive)
            {
                IsInteractive = true;
                OnStartInteractivity();
            }
        }

        public void DisableInteraction()
        {
            if (IsInteractive)
            {
                IsInteractive = false;
                OnStopInteractivity();
            }
        }

        protected virtual void OnStartInteractivity() {}
        protected virtual void OnStopInteractivity() {}
    }
}
