using Sticky.Utils;

namespace Uncle
{
	/// <summary>
	/// The briefing's description of a mission's target, a text of the "Missions" sheet named after the mission
	/// type and the target's type.
	/// </summary>
	public static class MissionBriefingAssetDescription
	{
		public static SerializedString GetDescription(MissionType missionType, string targetType)
		{
			return SerializedString.CreateLocalized("Missions", "briefing_description_" + missionType.ToString().ToLowerInvariant() + "_" + targetType.ToLowerInvariant());
		}
	}
}
