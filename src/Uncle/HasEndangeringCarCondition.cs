/*
 * Valid while the car awareness info reports a car endangering the entity; Start looks it up once.
 */
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class HasEndangeringCarCondition : AI.Condition
    {
        private CarAwarenessInfo carAwarenessInfo;

        protected override bool IsValid
        {
            get { return this.carAwarenessInfo.EndangeringCar != null; }
        }

        public override void Start()
        {
            base.Start();
            carAwarenessInfo = entity.GetComponentInChildren<CarAwarenessInfo>();
        }
    }
}
