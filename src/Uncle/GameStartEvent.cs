using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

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
