/*
 * Scales projectile damage by a configured multiplier; the default of 1 leaves it unchanged.
 */
using System;
using UnityEngine;

namespace Uncle
{
	[Serializable]
	public class ProjectileDamageModifier
	{
		[SerializeField]
		private float multiplier = 1f;

		public float Modify(float damage)
		{
			return damage * multiplier;
		}
	}
}
