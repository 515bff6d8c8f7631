/*
 * Valid while the suspicion controller has an entity of interest; Start looks up the controller
 * once.
 */
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class HasEntityOfInterestCondition : AI.Condition
    {
        private SuspicionController suspicionController;

        protected override bool IsValid
        {
            get { return this.suspicionController.EntityOfInterest != null; }
        }

        public override void Start()
        {
            base.Start();
            this.suspicionController = entity.GetComponentInChildren<SuspicionController>();
        }
    }
}
