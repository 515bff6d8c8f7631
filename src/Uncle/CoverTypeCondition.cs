/*
 * Valid when the entity has claimed a cover point whose type matches the configured one.
 */
using UnityEngine;
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class CoverTypeCondition : AI.Condition
    {
        [SerializeField]
        private CoverPoint.Type coverType;

        private CoverInfo coverInfo;

        protected override bool IsValid
        {
            get
            {
                // With no claimed cover point, no type can match.
                if (this.coverInfo.ClaimedCoverPoint == null)
                {
                    return false;
                }

                return this.coverInfo.ClaimedCoverPoint.CoverType == this.coverType;
            }
        }

        public override void Start()
        {
            this.coverInfo = entity.GetComponentInChildren<CoverInfo>();
        }

        public override string DisplayName()
        {
            // The label shows the cover type being tested.
            return base.DisplayName() + ": " + this.coverType;
        }
    }
}
