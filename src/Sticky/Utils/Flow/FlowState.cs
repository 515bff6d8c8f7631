using UnityEngine;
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
