/*
 * Condition that turns valid only after a random delay, rerolled each time its node activates. The
 * delay can run in real time, and the condition is never valid while the node is inactive.
 */
using UnityEngine;

namespace Sticky.Utils
{
    [Nodes.Classification("AI")]
    public class DelayCondition : AI.Condition
    {
        [SerializeField]
        private float minDelay;

        [SerializeField]
        private float maxDelay;

        [SerializeField]
        private bool useRealTime;

        private Timer delayTimer;

        private bool active;

        protected override bool IsValid
        {
            // Because active is tested first, the timer is only read after an activation has
            // created it.
            get { return this.active && this.delayTimer.expired; }
        }

        public override void NodeBecameActive()
        {
            base.NodeBecameActive();

            this.active = true;

            // The float range includes both ends, so min 1 and max 3 can give any delay from 1 to
            // 3.
            var delay = Random.Range(this.minDelay, this.maxDelay);

            this.delayTimer = new Timer(delay, this.useRealTime);
        }

        public override void NodeBecameInactive()
        {
            base.NodeBecameInactive();

            this.active = false;
        }

        public override string DisplayName()
        {
            return "Delay [" + this.minDelay + "-" + this.maxDelay + "]";
        }
    }
}
