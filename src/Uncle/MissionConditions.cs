using System.Collections.Generic;
using System.Linq;
using Sticky.Utils;

namespace Uncle
{
	/// <summary>
	/// The conditions of a mission stage, made from the type names of its ConditionsData. The stage is won once
	/// every winning condition is met, and lost as soon as a losing one is.
	/// </summary>
	public class MissionConditions
	{
		private readonly List<MissionCondition> conditions = new List<MissionCondition>();
		private readonly bool endsWithCutscene;

		public MissionConditions(ConditionsData data)
		{
			this.endsWithCutscene = data.EndsWithCutscene;
			foreach (var typeName in data.Conditions)
			{
				this.conditions.Add((MissionCondition)Reflect.Instantiate(typeName));
			}
		}

		public bool TriggersCutscene
		{
			get { return this.endsWithCutscene; }
		}

		public bool IsWinningConditionMet
		{
			get
			{
				var winning = this.conditions.Where(c => !c.IsLosing).ToList();
				return winning.Count > 0 && winning.All(c => c.IsMet);
			}
		}

		public bool IsLosingConditionMet
		{
			get { return this.conditions.Any(c => c.IsLosing && c.IsMet); }
		}

		public void Start()
		{
			foreach (var condition in this.conditions)
			{
				condition.Start();
			}
		}

		public void Stop()
		{
			foreach (var condition in this.conditions)
			{
				condition.Stop();
			}
		}
	}
}
