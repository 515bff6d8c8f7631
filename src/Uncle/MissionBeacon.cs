using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// A place in the world where a mission can be picked up; it tells when it appears and disappears.
	/// </summary>
	public class MissionBeacon : MonoBehaviour
	{
		protected void OnEnable()
		{
			GlobalEvents.Invoke(new BeaconEnabledEvent(this));
		}

		protected void OnDisable()
		{
			GlobalEvents.Invoke(new BeaconDisabledEvent(this));
		}
	}
}
