using System.Linq;
using Sticky.Utils;
using Sticky.Utils.Nodes;

namespace AI {
    /// <summary>
    /// The node machine of an AI. AIInitializer injects the entity, then hands over its events and starts it.
    /// </summary>
    public class Brain : NodesMachine {
        protected void SetEventDispatcher(IEventDispatcher events) {
            foreach (var condition in this.Conditions.OfType<Condition>()) {
                condition.RegisterEvents(events);
            }
        }

        protected void InitializeEntity() {
            this.Run();
        }
    }
}
