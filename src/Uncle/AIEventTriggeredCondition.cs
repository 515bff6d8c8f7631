/*
 * Latches a flag when an event of the selected type arrives, and IsValid reports that flag until a
 * link use or node activation clears it.
 */
using UnityEngine;
using AI;
using Sticky.Utils;
using Sticky.Utils.Nodes;

namespace Uncle {
	[Classification("AI")]
	public class AIEventTriggeredCondition : Condition {

		[TypeDropdown(typeof(IGlobalEvent), null)][SerializeField]
		SerializedType type = null;

		bool triggered = false;

		protected override bool IsValid {
			get {
				return triggered;
			}
		}

		public override void RegisterEvents (IEventDispatcher events)
		{
			base.RegisterEvents (events);
			eventSystem.SubscribeToType (type, OnEvent);
		}

		public override void OnLinkUsed ()
		{
			triggered = false;
		}

		public override void NodeBecameActive ()
		{
			triggered = false;
		}

		void OnEvent() {
			triggered = true;
		}

		public override string DisplayName ()
		{
			return "Evt: " + type.ToString ();
		}
	}
}
