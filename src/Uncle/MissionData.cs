using System;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// A mission of the sequence: its name, type, challenge and stages, each stage a set of conditions.
	/// </summary>
	[Serializable]
	public class MissionData
	{
		[SerializeField]
		private string missionName;

		[SerializeField]
		private MissionType missionType;

		[SerializeField]
		private float missionChallengeFactor = 1f;

		[SerializeField]
		private ConditionsData[] stages;

		public string MissionName
		{
			get { return this.missionName; }
		}

		public MissionType MissionType
		{
			get { return this.missionType; }
		}

		public float MissionChallengeFactor
		{
			get { return this.missionChallengeFactor; }
		}

		public ConditionsData[] Stages
		{
			get { return this.stages; }
		}
	}
}
