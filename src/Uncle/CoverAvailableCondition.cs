/*
 * Valid while the nearest viable cover provider holds a target; its nullable Target has a value
 * only once a cover has been found.
 */
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class CoverAvailableCondition : AI.Condition
    {
        private NearestViableCoverProvider nearestViableCoverProvider;

        protected override bool IsValid
        {
            get
            {
                return this.nearestViableCoverProvider.Target.HasValue;
            }
        }

        public override void Start()
        {
            base.Start();
            this.nearestViableCoverProvider = entity.GetComponentInChildren<NearestViableCoverProvider>();
        }
    }
}
