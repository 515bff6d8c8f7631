/*
 * Passes each projectile's damage through the modifiers in list order while this component is
 * enabled. Each modifier receives the previous modifier's output.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Uncle
{
	public class DamageModifierManager : MonoBehaviour
	{
		[SerializeField]
		private Firearm weapon;

		[SerializeField]
		private List<ProjectileDamageModifier> modifiers;

		protected void OnEnable()
		{
			// The handler is subscribed in OnEnable and removed in OnDisable, so a disabled
			// manager leaves fired projectiles unchanged.
			weapon.projectileFiredEvent += OnProjectileFired;
		}

		protected void OnDisable()
		{
			weapon.projectileFiredEvent -= OnProjectileFired;
		}

		private void OnProjectileFired(Firearm weapon, Projectile projectile)
		{
			foreach (ProjectileDamageModifier modifier in modifiers)
			{
				projectile.Damage = modifier.Modify(projectile.Damage);
			}
		}
	}
}
