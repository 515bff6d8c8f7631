using Sticky.Utils;

namespace Uncle
{
	/// <summary>
	/// Met once an object to deliver has been collected.
	/// </summary>
	public class ObjectCollectedCondition : MissionCondition
	{
		public override void Start()
		{
			GlobalEvents.Subscribe<ObjectCollectedEvent>(this.OnObjectCollected);
		}

		public override void Stop()
		{
			GlobalEvents.Unsubscribe<ObjectCollectedEvent>(this.OnObjectCollected);
		}

		private void OnObjectCollected(ObjectCollectedEvent evt)
		{
			this.IsMet = true;
		}
	}
}
