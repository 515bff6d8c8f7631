/*
 * Damages its own entity when selected colliders take a hard collision, with a cooldown between
 * hits. The relative speed of the collision is mapped through a curve, and the result is passed to
 * the first Damageable under the entity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Uncle
{
	public class DamageSelfOnImpact : MonoBehaviour
	{
		[SerializeField]
		private Sticky.Utils.Entity entity;

		[SerializeField]
		private AnimationCurve damageCurve = new AnimationCurve(new Keyframe(0, 0));

		[SerializeField]
		private List<Collider> useCollider = new List<Collider>();

		[SerializeField]
		private float coolDown = 1f;

		private float lastImpact = 0f;
		private const float DAMAGE_THRESHOLD = 0.01f;

		protected void OnCollisionEnter(Collision c)
		{
			for (int i = 0; i < c.contacts.Length; i++)
			{
				// Only contacts on colliders in useCollider count.
				if (useCollider.Contains(c.contacts[i].thisCollider))
				{
					// The cooldown is inclusive. With coolDown 1 and a hit at t=5, the next hit
					// needs t>6. Since lastImpact starts at 0, impacts during the first coolDown
					// seconds are ignored.
					if (lastImpact + coolDown >= Time.time)
						continue;

					float velocity = c.relativeVelocity.magnitude;
					float damage = damageCurve.Evaluate(velocity);

					if (damage > DAMAGE_THRESHOLD)
					{
						// The entity is both the offender and the victim.
						var info = new DamageInfo(entity, entity, DamageType.Impact, damageCurve.Evaluate(velocity), c.collider.transform.position, Vector3.up);
						entity.GetComponentInChildren<Damageable>().TakeDamage(info);
						// The timestamp is set only when damage is applied, so the other contacts
						// of the same collision fall inside the cooldown.
						lastImpact = Time.time;
					}
				}
			}

		}
	}
}
