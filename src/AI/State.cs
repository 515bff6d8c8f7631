using Sticky.Utils;
using Sticky.Utils.Nodes;

namespace AI {
    /// <summary>
    /// A state of an AI brain, acting for its entity.
    /// </summary>
    public class State : Node {
        protected Entity entity;
    }
}
