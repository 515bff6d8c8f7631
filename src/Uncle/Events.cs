/*
 * Plain event payloads carried by the entity event buses and GlobalEvents. Each one only stores
 * the values given to its constructor. All but two implement IGlobalEvent;
 * WeaponBurstFinishedEvent and WeaponInputEvent do not.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// Surface hit data read by ImpactAddForce and ImpactEffectSpawner: the collider struck, the
	/// contact point and the surface normal.
	/// </summary>
	public class ImpactEvent : IGlobalEvent
	{
		public readonly Collider collider;
		public readonly Vector3 point;
		public readonly Vector3 normal;

		public ImpactEvent(Collider collider, Vector3 point, Vector3 normal)
		{
			this.collider = collider;
			this.point = point;
			this.normal = normal;
		}
	}

	public class ScopeActivatedEvent : IGlobalEvent
	{
		public readonly WeaponScope Scope;

		public ScopeActivatedEvent(WeaponScope scope)
		{
			this.Scope = scope;
		}
	}

	public class ScopeDeactivatedEvent : IGlobalEvent
	{
		public readonly WeaponScope Scope;

		public ScopeDeactivatedEvent(WeaponScope scope)
		{
			this.Scope = scope;
		}
	}

	/// <summary>
	/// EntityCombatController raises this on the owner's bus and on GlobalEvents when InCombat
	/// turns true.
	/// </summary>
	public class StartCombatEvent : IGlobalEvent
	{
		public readonly EntityCombatController Controller;

		public StartCombatEvent(EntityCombatController controller)
		{
			this.Controller = controller;
		}
	}

	public class StartUseWeaponEvent : IGlobalEvent
	{
		public readonly Weapon usedWeapon;

		public StartUseWeaponEvent(Weapon weapon)
		{
			usedWeapon = weapon;
		}
	}

	/// <summary>
	/// Raised by StopCombat only when InCombat was true, after weapon input has been released.
	/// </summary>
	public class StopCombatEvent : IGlobalEvent
	{
		public readonly EntityCombatController Controller;

		public StopCombatEvent(EntityCombatController controller)
		{
			this.Controller = controller;
		}
	}

	public class StopUseWeaponEvent : IGlobalEvent
	{
		public readonly Weapon usedWeapon;

		public StopUseWeaponEvent(Weapon weapon)
		{
			usedWeapon = weapon;
		}
	}

	/// <summary>
	/// ExplosivesContainer raises this with Detonation damage of 9999.
	/// </summary>
	public class TakeDamageEvent : IGlobalEvent
	{
		public readonly DamageInfo Info;

		public TakeDamageEvent(DamageInfo info)
		{
			this.Info = info;
		}
	}

	public class WeaponBurstFinishedEvent
	{

	}

	/// <summary>
	/// CurrentWeapon is null after an unequip, and PreviousWeapon is null when nothing was held
	/// before.
	/// </summary>
	public class WeaponEquipedEvent : IGlobalEvent
	{
		public WeaponEquipedEvent(Weapon currentWeapon, Weapon previousWeapon)
		{
			CurrentWeapon = currentWeapon;
			PreviousWeapon = previousWeapon;
		}

		public Weapon CurrentWeapon { get; private set; }
		public Weapon PreviousWeapon { get; private set; }
	}

	/// <summary>
	/// Each one sets the animator's "Fire" trigger in EntityCombatController.
	/// </summary>
	public class WeaponFiredEvent : IGlobalEvent
	{
		public WeaponFiredEvent(Weapon weapon)
		{
			this.Weapon = weapon;
		}

		public Weapon Weapon { get; private set; }
	}

	public class WeaponInputEvent
	{
		public WeaponInputEvent(bool hasInput)
		{
			this.HasInput = hasInput;
		}

		public bool HasInput { get; private set; }
	}

	/// <summary>
	/// Raised when a reload starts, before the magazine is refilled.
	/// </summary>
	public class WeaponReloadEvent : IGlobalEvent
	{
		public readonly Weapon Weapon;

		public WeaponReloadEvent(Weapon weapon)
		{
			this.Weapon = weapon;
		}
	}

	/// <summary>
	/// Raised after the magazine's Reload call.
	/// </summary>
	public class WeaponReloadedEvent : IGlobalEvent
	{
		public readonly Weapon Weapon;

		public WeaponReloadedEvent(Weapon weapon)
		{
			this.Weapon = weapon;
		}
	}

	public class WeaponUnlockedEvent : IGlobalEvent
	{
		public readonly int WeaponId;

		public WeaponUnlockedEvent(int weaponId)
		{
			WeaponId = weaponId;
		}
	}
}
