/*
 * Base for link conditions that need an event dispatcher; subclasses read eventSystem once it has
 * been registered.
 */
using Sticky.Utils.Nodes;

namespace Sticky.Utils.Flow
{
    [Classification("All")]
    public abstract class FlowCondition : LinkCondition, ICommunicant
    {
        protected IEventDispatcher eventSystem;

        protected FlowCondition() {}

        public virtual void RegisterCommunicationChannel(IEventDispatcher events)
        {
            eventSystem = events;
        }
    }
}
