/*
 * Global event recording whether the game starts in the new-user flow.
 */
using Sticky.Utils;

namespace Uncle
{
	public class GameStartEvent : IGlobalEvent
	{
		public readonly bool IsNewUserFlow;

		public GameStartEvent(bool isNewUserFlow)
		{
			IsNewUserFlow = isNewUserFlow;
		}
	}
}
