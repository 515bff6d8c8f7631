/*
 * Passes this object's trigger enter and exit to an AISpeedLimiter, so the trigger collider can
 * sit on a different object.
 */
using UnityEngine;

namespace Uncle
{
	public class AISpeedLimiterInternal : MonoBehaviour
	{
		[SerializeField]
		private AISpeedLimiter speedLimiter;

		protected void OnTriggerEnter(Collider collider)
		{
			speedLimiter.Enter(collider);
		}

		protected void OnTriggerExit(Collider collider)
		{
			speedLimiter.Exit(collider);
		}
	}
}
