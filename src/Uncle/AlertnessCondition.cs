/*
 * Valid when the suspicion controller's alertness is at or above the threshold. The controller is
 * fetched again on each node activation.
 */
using UnityEngine;
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class AlertnessCondition : AI.Condition
    {
        [SerializeField]
        private float threshold;

        private SuspicionController suspicionController;

        protected override bool IsValid
        {
            get { return this.suspicionController.Alertness >= this.threshold; }
        }

        public override void NodeBecameActive()
        {
            base.NodeBecameActive();

            this.suspicionController = entity.GetComponentInChildren<SuspicionController>();
        }

        public override string DisplayName()
        {
            // With negation, the test reads as the opposite of >=, which is <.
            return "Alertness " + (negate ? "< " : ">= ") + threshold;
        }

    }
}
