using Sticky.Utils;
using Sticky.Utils.Nodes;

namespace AI {
    /// <summary>
    /// A link condition of an AI brain: it sees its entity and the entity's events.
    /// </summary>
    public abstract class Condition : LinkCondition {
        protected Entity entity;

        protected IEventDispatcher eventSystem;

        public virtual void RegisterEvents(IEventDispatcher events) {
            this.eventSystem = events;
        }
    }
}
