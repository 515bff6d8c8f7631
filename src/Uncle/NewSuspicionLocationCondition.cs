/*
 * Valid once the suspicion controller's last suspicion location differs from the one captured when
 * the node activated.
 */
using UnityEngine;
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class NewSuspicionLocationCondition: AI.Condition
    {
        private SuspicionController suspicionController;

        private Vector3 initialSuspicionLocation;

        protected override bool IsValid
        {
            // Vector3 inequality tolerates tiny differences, so only a real change of location
            // counts.
            get { return this.suspicionController.LastSuspicionLocation != this.initialSuspicionLocation; }
        }

        public override void Start()
        {
            base.Start();
            this.suspicionController = entity.GetComponentInChildren<SuspicionController>();
        }

        public override void NodeBecameActive()
        {
            base.NodeBecameActive();

            this.initialSuspicionLocation = this.suspicionController.LastSuspicionLocation;
        }
    }
}
