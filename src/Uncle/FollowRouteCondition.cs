/*
 * Valid when the characteristics hold a Route with at least two nodes; the as cast gives null for
 * anything that is not a Route.
 */
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class FollowRouteCondition : AI.Condition
    {
        private AI.Characteristics characteristics;

        protected override bool IsValid
        {
            get
            {
                var route = this.characteristics.GetObject<object>("Route") as Route;
                return route != null && route.NodeCount > 1;
            }
        }

        public override void Start()
        {
            base.Start();
            this.characteristics = entity.GetComponentInChildren<AI.Characteristics>();
        }
    }
}
