/*
 * Valid while the AIInfo from Dependencies reports AI inspection in the scene; it is looked up on
 * every read.
 */
using Sticky.Utils;
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class InspectingInSceneCondition : AI.Condition
    {
        protected override bool IsValid
        {
            get
            {
                return Dependencies.Get<AIInfo>().IsInspectingAIInScene;
            }
        }
    }
}
