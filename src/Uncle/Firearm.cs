/*
 * While the weapon is in use, Update fires once the cooldown has passed. Each shot takes a round
 * from a Magazine on this object or its children, if there is one, and builds a projectile along
 * the wielder's aim. It then notifies projectileFiredEvent listeners and raises WeaponFiredEvent
 * on the wielder and globally, plays the sound, and only then shoots.
 */
using System;
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// A gun: while in use it fires a projectile every fireInterval along the wielder's aim, one round of its magazine each.
	/// </summary>
	public class Firearm : Weapon
	{
		[SerializeField]
		private float damage = 10f;

		[SerializeField]
		private float fireInterval = 0.25f;

		[SerializeField]
		private float range = 100f;

		[SerializeField]
		private LayerMask hitLayers = -1;

		[SerializeField]
		private AudioAsset fireSound;

		private float nextFireTime;

		public event Action<Firearm, Projectile> projectileFiredEvent;

		protected void Update()
		{
			if (InUse && Time.time >= nextFireTime)
			{
				Fire();
			}
		}

		private void Fire()
		{
			var magazine = GetComponentInChildren<Magazine>();
			// Without a magazine, shots are unlimited. An empty magazine cancels the shot before
			// the cooldown is set, so Update tries again next frame.
			if (magazine != null && !magazine.TryFire())
			{
				return;
			}

			nextFireTime = Time.time + fireInterval;

			var aim = Wielder == null ? null : Wielder.GetComponentInChildren<AimController>();
			var ray = aim == null
				? new Ray(transform.position, transform.forward)
				: new Ray(aim.AimPosition - aim.AimDirection, aim.AimDirection);

			var projectile = new Projectile(Wielder, ray, damage);
			if (projectileFiredEvent != null)
			{
				projectileFiredEvent(this, projectile);
			}

			var e = new WeaponFiredEvent(this);
			if (Wielder != null)
			{
				Wielder.Events.Invoke(e);
			}
			GlobalEvents.Invoke(e);

			if (fireSound != null)
			{
				AudioPlayer.Blast(fireSound, ray.origin, Wielder);
			}

			projectile.Shoot(range, hitLayers);
		}
	}
}
