/*
 * Marks a zone that sends its torque curve in an AISpeedLimiterEvent to the object a collider
 * belongs to, with true on entering and false on leaving.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	public class AISpeedLimiter : MonoBehaviour
	{
		[SerializeField]
		private AnimationCurve torque;

		public void Enter(Collider collider)
		{
			// The search covers the collider and its parents, so child colliders reach the
			// vehicle's event component. If none is found, nothing is sent.
			EventComponent evt = collider.GetComponentInParent<EventComponent>();
			if (evt != null)
			{
				evt.Invoke(new AISpeedLimiterEvent(torque, true));
			}
		}

		public void Exit(Collider collider)
		{
			EventComponent evt = collider.GetComponentInParent<EventComponent>();
			if (evt != null)
			{
				evt.Invoke(new AISpeedLimiterEvent(torque, false));
			}
		}
	}
}
