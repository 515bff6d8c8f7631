/*
 * A message that carries a zone's torque curve and whether the receiver is entering (true) or
 * leaving (false).
 */
using UnityEngine;

namespace Uncle
{
	public class AISpeedLimiterEvent
	{
		public AnimationCurve Torque { get; private set; }

		public bool State { get; private set; }

		public AISpeedLimiterEvent(AnimationCurve torque, bool state)
		{
			Torque = torque;
			State = state;
		}
	}
}
