/*
 * Represents one shot as a ray from a shooter. Shoot casts it within a range and layer mask,
 * announces an impact at the first hit, and damages the hit collider when it carries a Damageable.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// One shot of a firearm, hitting the first collider along its ray.
	/// </summary>
	public class Projectile
	{
		private readonly Entity shooter;
		private readonly Ray ray;

		/// <summary>
		/// Read only when Shoot hits, so a change made after construction still counts.
		/// </summary>
		public float Damage { get; set; }

		public Projectile(Entity shooter, Ray ray, float damage)
		{
			this.shooter = shooter;
			this.ray = ray;
			this.Damage = damage;
		}

		public void Shoot(float range, int layerMask)
		{
			RaycastHit hit;
			// A miss raises no event and deals no damage.
			if (!Physics.Raycast(ray, out hit, range, layerMask))
			{
				return;
			}

			// Raised for every hit, whether or not the collider can take damage.
			GlobalEvents.Invoke(new ImpactEvent(hit.collider, hit.point, hit.normal));

			// Only the hit collider's own GameObject is searched for a Damageable.
			var damageable = hit.collider.GetComponent<Damageable>();
			if (damageable != null)
			{
				damageable.TakeDamage(new DamageInfo(shooter, damageable.Owner, DamageType.Projectile, Damage, hit.point, ray.direction));
			}
		}
	}
}
