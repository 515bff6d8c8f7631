/*
 * Turns a chosen event type into a latching link condition. Once an event of that type arrives
 * through the registered dispatcher the condition holds, and it clears when the link is used or
 * its node becomes active again.
 */
using Sticky.Utils.Nodes;
using UnityEngine;

namespace Sticky.Utils.Flow
{
    [Classification("FLOW")]
    public class EventTriggeredCondition : FlowCondition
    {
        [SerializeField, TypeDropdown(typeof(FlowEvent))]
        private SerializedType type;

        private bool triggered;

        public EventTriggeredCondition() { }

        protected override bool IsValid => triggered;

        public override void RegisterCommunicationChannel(IEventDispatcher events)
        {
            base.RegisterCommunicationChannel(events);

            // Must follow the base call, because the base call is what stores the dispatcher in
            // eventSystem.
            eventSystem.SubscribeToType(type, OnEvent);
        }

        public override void OnLinkUsed()
        {
            triggered = false;
        }

        public override void NodeBecameActive()
        {
            triggered = false;
        }

        private void OnEvent()
        {
            triggered = true;
        }

        public override string DisplayName()
        {
            return "Evt: " + type.ToString();
        }
    }
}
