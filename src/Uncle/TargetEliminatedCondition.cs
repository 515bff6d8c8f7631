/*
 * Meets the condition when the victim of a death event carries the "Target" tag.
 */
using Sticky.Utils;

namespace Uncle
{
	/// <summary>
	/// Met once an entity tagged "Target" has died.
	/// </summary>
	public class TargetEliminatedCondition : MissionCondition
	{
		public const string TARGET_TAG = "Target";

		public override void Start()
		{
			GlobalEvents.Subscribe<EntityDiedEvent>(this.OnEntityDied);
		}

		public override void Stop()
		{
			GlobalEvents.Unsubscribe<EntityDiedEvent>(this.OnEntityDied);
		}

		private void OnEntityDied(EntityDiedEvent evt)
		{
			// A death with no victim is ignored; the death of any tagged entity meets the
			// condition.
			if (evt.Info.Victim != null && evt.Info.Victim.HasTag(TARGET_TAG))
			{
				this.IsMet = true;
			}
		}
	}
}
