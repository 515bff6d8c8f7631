using UnityEngine;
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
                var hasTarget = this.nearestViableCoverProvider.Target.HasValue;
                return hasTarget;
            }
        }

        public override void Start()
        {
            base.Start();
            this.nearestViableCoverProvider = entity.GetComponentInChildren<NearestViableCoverProvider>();
        }
    }
}
