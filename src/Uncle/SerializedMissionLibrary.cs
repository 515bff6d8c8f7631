using System.Collections.Generic;
using System.Linq;
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// The missions of the game, in the order they are played.
	/// </summary>
	public class SerializedMissionLibrary : ScriptableObjectBase<SerializedMissionLibrary>
	{
		[SerializeField]
		private List<MissionData> missions;

		public static SerializedMissionLibrary Instance
		{
			get { return instance; }
		}

		public List<MissionData> Missions
		{
			get { return this.missions; }
		}

		public List<MissionType> AvailableMissionTypes
		{
			get { return this.missions.Select(m => m.MissionType).Distinct().ToList(); }
		}
	}
}
