/*
 * A stage index paired with new condition objects built from its ConditionsData.
 */
namespace Uncle
{
	public class MissionStage
	{
		public MissionStage(int index, ConditionsData data)
		{
			this.Index = index;
			this.MissionConditions = new MissionConditions(data);
		}

		public int Index { get; private set; }

		public MissionConditions MissionConditions { get; private set; }
	}
}
