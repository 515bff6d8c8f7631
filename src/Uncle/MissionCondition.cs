namespace Uncle
{
	/// <summary>
	/// A condition of a mission stage, named by its type in ConditionsData; it watches the game between Start
	/// and Stop. A losing condition fails the stage when met.
	/// </summary>
	public abstract class MissionCondition : ICondition
	{
		public bool IsMet { get; protected set; }

		public virtual bool IsLosing
		{
			get { return false; }
		}

		public abstract void Start();

		public abstract void Stop();
	}
}
