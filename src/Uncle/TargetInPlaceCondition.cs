using Sticky.Utils;

namespace Uncle
{
	/// <summary>
	/// Fails the stage once an escaping target has reached its destination.
	/// </summary>
	public class TargetInPlaceCondition : MissionCondition
	{
		public override bool IsLosing
		{
			get { return true; }
		}

		public override void Start()
		{
			GlobalEvents.Subscribe<EntityInPlaceEvent>(this.OnEntityInPlace);
		}

		public override void Stop()
		{
			GlobalEvents.Unsubscribe<EntityInPlaceEvent>(this.OnEntityInPlace);
		}

		private void OnEntityInPlace(EntityInPlaceEvent evt)
		{
			if (!EntityUtils.IsPlayer(evt.Entity))
			{
				this.IsMet = true;
			}
		}
	}
}
