/*
 * Valid once the entity has stayed at its cover point for a random length of time, rerolled on
 * each activation.
 */
using UnityEngine;
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class DurationAtCoverPointCondition : AI.Condition
    {
        [SerializeField]
        private float minDuration;

        [SerializeField]
        private float maxDuration;

        [SerializeField]
        private bool useRealTime;

        private CoverInfo coverInfo;
        private float validDuration;

        protected override bool IsValid
        {
            // A null duration means the entity is not at cover, which gives false.
            get { return this.coverInfo.DurationAtCoverPoint != null && this.coverInfo.DurationAtCoverPoint >= this.validDuration; }
        }

        public override void Start()
        {
            this.coverInfo = entity.GetComponentInChildren<CoverInfo>();
        }

        public override string DisplayName()
        {
            return base.DisplayName() + " [" + this.minDuration + "-" + this.maxDuration + "]";
        }

        public override void NodeBecameActive()
        {
            base.NodeBecameActive();

            // With min 2 and max 5 this might give 3.4, making the condition valid from 3.4
            // onward.
            this.validDuration = Random.Range(this.minDuration, this.maxDuration);
        }
    }
}
