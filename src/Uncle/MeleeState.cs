/*
 * AI state listed under the AI classification that adds nothing to the behaviour of its base
 * State.
 */
using Sticky.Utils.Nodes;

namespace Uncle
{
	[Classification("AI")]
	public class MeleeState : AI.State
	{
	}
}
