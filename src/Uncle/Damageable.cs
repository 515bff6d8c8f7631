/*
 * Receives damage for its owner entity, adjusts it through its modifiers, and announces the result
 * as a TakeDamageEvent.
 */
using UnityEngine;

namespace Uncle
{
	public class Damageable : MonoBehaviour
	{
		public Sticky.Utils.Entity Owner => owner;

		[SerializeField]
		private Sticky.Utils.Entity owner;
		[SerializeField]
		private DamageModifier[] modifiers = new DamageModifier[0];

		public void TakeDamage(DamageInfo info)
		{
			// A disabled component drops the damage entirely, and no event is raised.
			if (!enabled)
			{
				return;
			}

			// Enabled modifiers apply in array order, and each receives the previous modifier's
			// output.
			foreach (DamageModifier modifier in modifiers)
			{
				if (modifier.enabled)
				{
					info = modifier.Modify(info);
				}
			}

			var takeDamageEvent = new TakeDamageEvent(info);
			// The event goes to the global events first, then to the owner's own events.
			Sticky.Utils.GlobalEvents.Invoke(takeDamageEvent);
			owner.Events.Invoke(takeDamageEvent);
		}
	}
}
