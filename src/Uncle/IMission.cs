/*
 * A read-only view of a mission: its data and current stage.
 */
namespace Uncle
{
	public interface IMission
	{
		MissionData MissionData { get; }

		MissionStage CurrentStage { get; }
	}
}
