/*
 * Valid when the entity holds a claimed cover point that is no longer viable against the current
 * entity of interest.
 */
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class FlankedCondition : AI.Condition
    {
        private CoverInfo coverInfo;
        private SuspicionController suspicionController;

        protected override bool IsValid
        {
            get
            {
                var entityOfInterest = this.suspicionController.EntityOfInterest;
                // Without claimed cover the entity cannot be flanked, so this returns false.
                if (this.coverInfo.ClaimedCoverPoint == null)
                {
                    return false;
                }

                return !this.coverInfo.ClaimedCoverPoint.IsViableCoverPoint(entityOfInterest);
            }
        }

        public override void Start()
        {
            base.Start();
            this.coverInfo = entity.GetComponentInChildren<CoverInfo>();
            this.suspicionController = entity.GetComponentInChildren<SuspicionController>();
        }
    }
}
