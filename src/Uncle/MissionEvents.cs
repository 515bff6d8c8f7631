/*
 * Events about mission progress. The finish and reset events carry the mission as an IMission. The
 * failed and stage-passed events carry the mission data and the zero-based stage index.
 * MissionSystem raises finish and reset on its own dispatcher and the other two globally.
 */
using Sticky.Utils;

namespace Uncle
{
	public class MissionFinishedEvent : IGlobalEvent
	{
		public readonly IMission CurrentMission;

		public MissionFinishedEvent(IMission currentMission)
		{
			this.CurrentMission = currentMission;
		}
	}

	public class MissionResetEvent : IGlobalEvent
	{
		public readonly IMission CurrentMission;

		public MissionResetEvent(IMission currentMission)
		{
			this.CurrentMission = currentMission;
		}
	}

	public class MissionFailedFlurryEvent : IGlobalEvent
	{
		public readonly MissionData Data;
		public readonly int CurrentStage;

		public MissionFailedFlurryEvent(MissionData data, int currentStage)
		{
			this.Data = data;
			this.CurrentStage = currentStage;
		}
	}

	public class MissionStagePassedFlurryEvent : IGlobalEvent
	{
		public readonly MissionData Data;
		public readonly int CurrentStage;

		public MissionStagePassedFlurryEvent(MissionData data, int currentStage)
		{
			this.Data = data;
			this.CurrentStage = currentStage;
		}
	}
}
