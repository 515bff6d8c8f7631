/*
 * Deals a fixed amount of damage, pointing straight up, to a Damageable on any collider that
 * enters this trigger.
 */
using UnityEngine;

namespace Uncle
{
	public class DamageOnEnterTrigger : MonoBehaviour
	{
		[SerializeField]
		private DamageType damageType;
		[SerializeField]
		private float damage = 10f;

		protected void OnTriggerEnter(Collider collider)
		{
			// GetComponent only looks on the entering collider's own GameObject. A collider
			// without a Damageable is ignored.
			DoDamage(collider.GetComponent<Damageable>());
		}

		private void DoDamage(Damageable damageable)
		{
			if (damageable != null)
			{
				// The offender is the Entity on this GameObject, if there is one.
				DamageInfo info = new DamageInfo(GetComponent<Sticky.Utils.Entity>(), damageable.Owner, damageType, damage, damageable.transform.position, Vector3.up);
				damageable.TakeDamage(info);
			}
		}
	}
}
