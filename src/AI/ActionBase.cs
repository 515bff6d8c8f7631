/*
 * Ties a node's acting to its activation: subclasses supply StartActing and StopActing.
 */
using Sticky.Utils.Nodes;

namespace AI {
    /// <summary>
    /// A node that acts while it is active.
    /// </summary>
    public abstract class ActionBase : Node {
        abstract protected void StartActing();

        abstract protected void StopActing();

        protected void SetupAct() {
        }

        /// <summary>
        /// The base activation runs first and deactivation runs in reverse order, so acting happens
        /// only while the node is active.
        /// </summary>
        protected override void OnActivate() {
            base.OnActivate();
            this.StartActing();
        }

        protected override void OnDeactivate() {
            this.StopActing();
            base.OnDeactivate();
        }
    }
}
