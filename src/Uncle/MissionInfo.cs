/*
 * Exposes the data of whichever mission was current when this component was last enabled. The
 * mission is captured in OnEnable and cleared in OnDisable, so CurrentMissionData is null while
 * the component is disabled.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	public class MissionInfo : MonoBehaviour
	{
		private MissionSystem missionSystem;
		private IMission mission;

		public MissionData CurrentMissionData { get { return mission != null ? mission.MissionData : null; } }

		protected void Awake()
		{
			missionSystem = Dependencies.Get<MissionSystem>();
		}

		protected void OnEnable()
		{
			mission = missionSystem.CurrentMission;
		}

		protected void OnDisable()
		{
			mission = null;
		}
	}
}
