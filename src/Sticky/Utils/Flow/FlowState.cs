/*
 * Global events announce a FlowState becoming active or inactive, and FlowState starts and stops
 * its actions along with its own activation.
 */
using Sticky.Utils.Nodes;

namespace Sticky.Utils.Flow
{
    public class FlowStateBecameActiveEvent : IGlobalEvent
    {
        public readonly FlowState State;

        public FlowStateBecameActiveEvent(FlowState state)
        {
            State = state;
        }
    }

    public class FlowStateBecameInactiveEvent : IGlobalEvent
    {
        public readonly FlowState State;

        public FlowStateBecameInactiveEvent(FlowState state)
        {
            State = state;
        }
    }
}

namespace Sticky.Utils.Flow
{
    /// <summary>
    /// A state of a flow layer: while it is active, so are its actions.
    /// </summary>
    [Classification("FLOW")]
    public class FlowState : FlowInteractiveState
    {
        public System.Collections.Generic.List<FlowAction> actions = new System.Collections.Generic.List<FlowAction>();

        /// <summary>
        /// Order: base first, which resets interactivity, then the became-active event, then each
        /// action in list order.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            GlobalEvents.Invoke(new FlowStateBecameActiveEvent(this));

            foreach (var action in this.actions)
            {
                action.Activate();
            }
        }

        /// <summary>
        /// Reverses the activation order: actions stop first, then the became-inactive event is
        /// raised, then base runs, so the event fires only after every action has been deactivated.
        /// </summary>
        protected override void OnDeactivate()
        {
            foreach (var action in this.actions)
            {
                action.Deactivate();
            }

            GlobalEvents.Invoke(new FlowStateBecameInactiveEvent(this));

            base.OnDeactivate();
        }
    }
}
