/*
 * On each read, valid with odd 1 in chance. The target value is drawn once in Start, and each
 * evaluation draws again.
 */
using UnityEngine;
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class RandomCondition : AI.Condition
    {
        [SerializeField]
        private int chance;

        private int correct;

        protected override bool IsValid
        {
            // The integer range excludes its maximum: chance 4 draws 0 to 3, giving 25%. A chance
            // of 0 or 1 always draws 0, so the condition is always valid.
            get { return UnityEngine.Random.Range(0, this.chance) == this.correct; }
        }

        public override void Start()
        {
            base.Start();

            this.correct = UnityEngine.Random.Range(0, this.chance);
        }
    }
}
