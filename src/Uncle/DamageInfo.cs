/*
 * Carries one hit: who dealt it, who took it, its type, its amount, and where and from which way
 * it struck.
 */
using UnityEngine;

namespace Uncle
{
	public struct DamageInfo
	{
		public Sticky.Utils.Entity Offender;
		public Sticky.Utils.Entity Victim;
		public DamageType Type;
		public float Amount;
		public Vector3 ImpactPoint;
		public Vector3 ImpactDirection;

		/// <summary>
		/// The impact point defaults to the victim's position, or the origin when there is no
		/// victim.
		/// </summary>
		public DamageInfo(Sticky.Utils.Entity offender, Sticky.Utils.Entity victim, DamageType type, float amount)
			: this(offender, victim, type, amount,
				victim ? victim.transform.position : Vector3.zero)
		{
		}

		/// <summary>
		/// The direction defaults to the offender-to-impact vector, not normalized, or forward with
		/// no offender. For example, an offender at (0,0,0) and a victim at (3,0,4) give the
		/// direction (3,0,4).
		/// </summary>
		public DamageInfo(Sticky.Utils.Entity offender, Sticky.Utils.Entity victim, DamageType type, float amount,
			Vector3 impactPoint)
			: this(offender, victim, type, amount, impactPoint,
				offender ? impactPoint - offender.transform.position : Vector3.forward)
		{
		}

		public DamageInfo(Sticky.Utils.Entity offender, Sticky.Utils.Entity victim, DamageType type, float amount,
			Vector3 impactPoint, Vector3 impactDirection)
		{
			Offender = offender;
			Victim = victim;
			Type = type;
			Amount = amount;
			ImpactPoint = impactPoint;
			ImpactDirection = impactDirection;
		}
	}
}
