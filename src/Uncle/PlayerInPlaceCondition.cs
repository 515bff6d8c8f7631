using Sticky.Utils;

namespace Uncle
{
	/// <summary>
	/// Met once the player has reached the destination.
	/// </summary>
	public class PlayerInPlaceCondition : MissionCondition
	{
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
			if (EntityUtils.IsPlayer(evt.Entity))
			{
				this.IsMet = true;
			}
		}
	}
}
