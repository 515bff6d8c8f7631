/*
 * Valid when the route planner's current node lies behind the entity, meaning more than 90 degrees
 * from its forward direction.
 */
using UnityEngine;
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class TargetRouteNodeBehind : AI.Condition
    {
        private RoutePlanner routePlanner;

        protected override bool IsValid
        {
            get
            {
                var tr = entity.transform;
                var destination = this.routePlanner.Node.position;
                // A node at the entity's own position normalizes to zero, which gives a dot of 0
                // and returns false.
                return Vector3.Dot(tr.forward, (destination - tr.position).normalized) < 0;
            }
        }

        public override void Start()
        {
            this.routePlanner = entity.GetComponentInChildren<RoutePlanner>();
        }
    }
}
