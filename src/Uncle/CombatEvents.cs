/*
 * Global event payloads for combat. Damage and death each carry the DamageInfo of the hit. The
 * sneak event carries the entity and its new sneaking flag, and a dry fire carries the entity and
 * its combat controller. A camera shake carries a curve with its intensity and frequency. Every
 * field is readonly and set only in the constructor.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	public class EntityDamagedEvent : IGlobalEvent
	{
		public readonly DamageInfo Info;

		public EntityDamagedEvent(DamageInfo info)
		{
			this.Info = info;
		}
	}

	public class EntityDiedEvent : IGlobalEvent
	{
		public readonly DamageInfo Info;

		public EntityDiedEvent(DamageInfo info)
		{
			this.Info = info;
		}
	}

	public class EnterSneakEvent : IGlobalEvent
	{
		public readonly Entity Entity;
		public readonly bool Sneaking;

		public EnterSneakEvent(Entity entity, bool sneaking)
		{
			this.Entity = entity;
			this.Sneaking = sneaking;
		}
	}

	public class EntityFireEmptyFirearmEvent : IGlobalEvent
	{
		public readonly Entity Entity;
		public readonly EntityCombatController Controller;

		public EntityFireEmptyFirearmEvent(Entity entity, EntityCombatController controller)
		{
			this.Entity = entity;
			this.Controller = controller;
		}
	}

	public class CameraShakeEvent : IGlobalEvent
	{
		public readonly AnimationCurve Curve;
		public readonly float Intensity;
		public readonly float Frequency;

		public CameraShakeEvent(AnimationCurve curve, float intensity, float frequency)
		{
			this.Curve = curve;
			this.Intensity = intensity;
			this.Frequency = frequency;
		}
	}
}
