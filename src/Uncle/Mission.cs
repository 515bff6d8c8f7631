namespace Uncle
{
	/// <summary>
	/// A mission being played: its data and the stage it is at, whose conditions run while it is current.
	/// </summary>
	public class Mission : IMission
	{
		public Mission(MissionData missionData)
		{
			this.MissionData = missionData;
		}

		public MissionData MissionData { get; private set; }

		public MissionStage CurrentStage { get; private set; }

		public bool IsLastStage
		{
			get { return this.CurrentStage.Index >= this.MissionData.Stages.Length - 1; }
		}

		public void StartStage(int index)
		{
			this.Stop();
			this.CurrentStage = new MissionStage(index, this.MissionData.Stages[index]);
			this.CurrentStage.MissionConditions.Start();
		}

		public void Stop()
		{
			if (this.CurrentStage != null)
			{
				this.CurrentStage.MissionConditions.Stop();
			}
		}
	}
}
