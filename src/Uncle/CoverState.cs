using Sticky.Utils.Nodes;
using AI;

namespace Uncle
{
	[Classification("AI")]
	public class CoverState : State
	{
		
	}
}
