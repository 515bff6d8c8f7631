/*
 * Steps missionIndex through SerializedMissionLibrary and checks the current stage's conditions
 * every frame. Awake fetches the MissionTracker from the ServiceLocator before Start begins the
 * first mission, and each mission start calls tracker.Begin. A loss restarts the same mission from
 * stage 0 without advancing the index. Winning the last stage records it in the tracker, raises
 * MissionFinishedEvent and moves to the next index.
 */
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// Plays the missions of the library one after the other. A stage whose winning conditions are met moves the
	/// mission on, and the last one finishes it; a losing condition resets the mission to its first stage.
	/// </summary>
	public class MissionSystem : MonoBehaviour
	{
		private readonly EventDispatcher events = new EventDispatcher();
		private MissionTracker tracker;
		private Mission currentMission;
		/// <summary>
		/// Only ever incremented after a finish, so once it passes the library's end no mission
		/// starts.
		/// </summary>
		private int missionIndex;

		public IEventDispatcher Events
		{
			get { return this.events; }
		}

		public IMission CurrentMission
		{
			get { return this.currentMission; }
		}

		public bool TutorialInProgress
		{
			get
			{
				return this.currentMission != null
					&& (this.currentMission.MissionData.MissionType == MissionType.Intro || this.currentMission.MissionData.MissionType == MissionType.Tutorial);
			}
		}

		public void StartMissionSequence()
		{
			// Stops the running mission's conditions first, so a restart leaves no old conditions
			// still watching.
			this.StopMissionSystem();

			var missions = SerializedMissionLibrary.Instance.Missions;
			if (this.missionIndex >= missions.Count)
			{
				Debug.Log("[MissionSystem] Every mission has been played.");
				return;
			}

			this.currentMission = new Mission(missions[this.missionIndex]);
			this.currentMission.StartStage(0);
			this.tracker.Begin();
			Debug.Log("[MissionSystem] Started mission " + this.currentMission.MissionData.MissionName);
		}

		public void StopMissionSystem()
		{
			if (this.currentMission != null)
			{
				this.currentMission.Stop();
				this.currentMission = null;
			}
		}

		protected void Awake()
		{
			this.tracker = ServiceLocator.Instance.Get<MissionTracker>();
		}

		protected void Start()
		{
			this.StartMissionSequence();
		}

		protected void OnDestroy()
		{
			this.StopMissionSystem();
		}

		protected void Update()
		{
			if (this.currentMission == null)
			{
				return;
			}

			var mission = this.currentMission;
			var conditions = mission.CurrentStage.MissionConditions;
			// Losing is checked before winning, so if both hold in the same frame the mission
			// resets.
			if (conditions.IsLosingConditionMet)
			{
				GlobalEvents.Invoke(new MissionFailedFlurryEvent(mission.MissionData, mission.CurrentStage.Index));
				this.events.Invoke(new MissionResetEvent(mission));
				this.StartMissionSequence();
			}
			else if (conditions.IsWinningConditionMet)
			{
				GlobalEvents.Invoke(new MissionStagePassedFlurryEvent(mission.MissionData, mission.CurrentStage.Index));
				if (!mission.IsLastStage)
				{
					// Returns straight away, so the new stage's conditions are first checked on
					// the next frame.
					mission.StartStage(mission.CurrentStage.Index + 1);
					return;
				}

				this.tracker.Complete(mission.MissionData);
				this.events.Invoke(new MissionFinishedEvent(mission));
				this.missionIndex++;
				this.StartMissionSequence();
			}
		}
	}
}
