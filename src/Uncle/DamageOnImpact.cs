/*
 * Turns its own speed into damage when its trigger touches a Damageable. Its velocity is sampled
 * every Update, and on trigger entry the speed is mapped through a curve. The default curve has a
 * single key at 0 and gives 0 damage, so it deals nothing until configured.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	public class DamageOnImpact : MonoBehaviour
	{
		private const float DAMAGE_THRESHOLD = 0.01f;

		[SerializeField]
		private AnimationCurve damageCurve = new AnimationCurve(new Keyframe(0, 0));

		private VelocityTracker tracker;

		protected void Awake()
		{
			tracker = new VelocityTracker(transform);
		}

		protected void Update()
		{
			tracker.Calculate();
		}

		protected void OnTriggerEnter(Collider other)
		{
			var damageable = other.GetComponent<Damageable>();

			if (damageable != null)
			{
				// A stationary object skips the direction test. A moving one only hits things
				// ahead of it, where dot > 0, so objects it moves away from are ignored.
				if (tracker.velocity.sqrMagnitude > 0)
				{
					float dot = Vector3.Dot(tracker.velocity.normalized, (other.transform.position - transform.position).normalized);
					bool hit = dot > 0;

					if (!hit)
					{
						return;
					}
				}

				float velocity = tracker.velocity.magnitude;
				float damage = damageCurve.Evaluate(velocity);

				// The damage must exceed 0.01, which filters out near-zero curve output.
				if (damage > DAMAGE_THRESHOLD)
				{
					// The source is the Entity found through this object's parents and may be
					// null.
					var source = gameObject.GetComponentInParents<Entity>(arg => arg.GetComponent<Entity>() != null);
					var info = new DamageInfo(source, damageable.Owner, DamageType.Impact, damageCurve.Evaluate(velocity), other.transform.position, Vector3.up);
					damageable.TakeDamage(info);
				}
			}
		}
	}
}
