/*
 * Valid when the entity has the configured tag; the label describes the negated case in words.
 */
using UnityEngine;
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class EntityHasTagCondition : AI.Condition
    {
        [SerializeField]
        private string tag;

        protected override bool IsValid
        {
            get { return this.entity.HasTag(this.tag); }
        }

        public override string DisplayName()
        {
            return (negate ? "Does not have" : "Has") + " tag: " + tag;
        }
    }
}
