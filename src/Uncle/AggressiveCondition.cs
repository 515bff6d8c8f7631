/*
 * Valid while the entity's SuspicionController reports aggression. The controller is looked up on
 * first read and then cached, so this works even before Start.
 */
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class AggressiveCondition : AI.Condition
    {
        private SuspicionController _suspicionController;

        private SuspicionController SuspicionController
        {
            get
            {
                return this._suspicionController ?? (this._suspicionController = this.entity.GetComponentInChildren<SuspicionController>());
            }
        }

        protected override bool IsValid
        {
            get { return this.SuspicionController.Aggressive; }
        }
    }
}
