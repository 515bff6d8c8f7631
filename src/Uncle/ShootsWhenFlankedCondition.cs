/*
 * Valid when the entity's characteristics set the shootsWhenFlanked flag; Start looks them up
 * once.
 */
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class ShootsWhenFlankedCondition : AI.Condition
    {
        private AI.Characteristics characteristics;

        protected override bool IsValid
        {
            get { return this.characteristics.GetBool("shootsWhenFlanked"); }
        }

        public override void Start()
        {
            base.Start();
            this.characteristics = this.entity.GetComponentInChildren<AI.Characteristics>();
        }
    }
}
