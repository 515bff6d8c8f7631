/*
 * Runs one entity's combat state: equipping weapons, firing, reloading, melee strikes, stealth and
 * vehicle weapon swaps. Input calls such as StartUseWeapon only set flags, and Update turns them
 * into weapon use or a melee strike each frame. Weapon swaps and reloads are finished by animation
 * events, with coroutine timers as a fallback. The animator's "Weapon" integer decides which
 * weapon is actually equipped. State changes are raised both on the owner's event bus and on
 * GlobalEvents.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sticky.Utils;
using Sticky.Utils.Swizzle;

namespace Uncle
{
	public class EntityCombatController : MonoBehaviour
	{
		/// <summary>
		/// Delegate type for a parameterless boolean test.
		/// </summary>
		public delegate bool Condition();

		[SerializeField] private Weapon startingWeapon;
		[SerializeField] private Weapon inVehicleWeapon;
		[SerializeField] private List<Weapon> weapons = new List<Weapon>();
		[SerializeField] private AimAssistTargetProvider meleeTargetProvider;
		[SerializeField] private float stopCombatMovementThreshold = 0.75f;
		[SerializeField] private float stopCombatMovementDuration = 0.25f;
		/// <summary>
		/// Non-null while the owner is a vehicle passenger; it turns off melee targeting and feeds
		/// ShouldStopCombat.
		/// </summary>
		private InteractiveVehicle currentVehicle;
		private TimedConditionTest stopCombatTest;
		private Animator animator;
		/// <summary>
		/// Weapon held when the owner entered a vehicle, restored on exit.
		/// </summary>
		private Weapon onFootWeapon;
		private Transform currentMeleeTarget;
		/// <summary>
		/// Set by Equip and cleared when the equip step runs, so WeaponSwitchWindow can tell
		/// whether the animation event already arrived.
		/// </summary>
		private bool waitingForAnimationEvent;

		/// <summary>
		/// Flat-plane distance at which a melee lunge stops pulling the owner toward the target.
		/// </summary>
		private float meleeAttackDistance = 0.95f;
		/// <summary>
		/// Scales the per-frame pull force in DoMoveTowardsTarget.
		/// </summary>
		private float meleeAttractionForce = 100f;

		public Entity Owner { get; private set; }
		public bool InStealth { get; private set; }
		public bool InCombat { get; private set; }
		public bool HasMeleeTarget { get { return currentMeleeTarget != null; } }
		public bool InMeleeAttack { get; private set; }
		public bool IsUsingWeapon { get { return EquipedWeapon != null && EquipedWeapon.InUse; } }
		public bool IsReloading { get; private set; }
		public IEnumerable<Weapon> AvailableWeapons { get { return weapons; } }
		public Weapon EquipedWeapon { get; private set; }
		public Magazine EquipedMagazine { get; private set; }
		public bool HasWeaponInput { get; private set; }


		/// <summary>
		/// Owner must be on this object or a parent, and it must have an Animator in its children;
		/// every other method relies on both.
		/// </summary>
		protected void Awake()
		{
			Owner = this.GetComponentInParent<Entity>();
			animator = Owner.GetComponentInChildren<Animator>();
			// stopCombatTest is built from ShouldStopCombat, stopCombatMovementDuration and
			// StopCombat, and Update ticks it each frame.
			stopCombatTest = new TimedConditionTest(ShouldStopCombat, stopCombatMovementDuration, StopCombat);
		}

		protected void OnEnable()
		{
			var events = Owner.Events;
			events.Subscribe<WeaponFiredEvent>(OnWeaponFiredEvent);
			events.Subscribe<AnimationEvent>(OnAnimationEvent);
			events.Subscribe<EntityDamagedEvent>(OnEntityDamagedEvent);
			GlobalEvents.Subscribe<EnterVehicleEvent>(OnEnterVehicleEvent);
			GlobalEvents.Subscribe<ExitVehicleEvent>(OnExitVehicleEvent);
			// Runs after the subscriptions so the starting weapon's equip event reaches its
			// listeners, and after Awake so the animator exists.
			InitWeaponSelection();
		}

		protected void OnDisable()
		{
			var events = Owner.Events;
			events.Unsubscribe<WeaponFiredEvent>(OnWeaponFiredEvent);
			events.Unsubscribe<AnimationEvent>(OnAnimationEvent);
			events.Unsubscribe<EntityDamagedEvent>(OnEntityDamagedEvent);
			GlobalEvents.Unsubscribe<EnterVehicleEvent>(OnEnterVehicleEvent);
			GlobalEvents.Unsubscribe<ExitVehicleEvent>(OnExitVehicleEvent);
			// Drops held input and clears the melee and reload flags, so a re-enabled controller
			// does not resume in the middle of an action.
			StopUseWeapon();
			InMeleeAttack = false;
			IsReloading = false;
		}

		protected void Update()
		{
			// Everything below is skipped during a strike, including animator parameter updates,
			// until StrikeTarget clears InMeleeAttack.
			if (InMeleeAttack) { return; }

			UpdateMeleeTarget();

			// Input held during a reload is kept, and use resumes from OnReloadAnimationEvent.
			if (HasWeaponInput && !IsReloading)
			{
				UpdateWeaponState();
			}

			stopCombatTest.Update();

			animator.SetBool("Melee", HasMeleeTarget);
			animator.SetBool("Combat", InCombat);
			animator.SetBool("FireContinuous", (EquipedWeapon != null && EquipedWeapon.InUse) || InMeleeAttack);
		}

		protected void OnDestroy()
		{
			meleeTargetProvider.Dispose();
		}

		protected void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.red;
			if (currentMeleeTarget != null)
			{
				GizmosUtils.DrawCircleXZ(currentMeleeTarget.position, 1.2f);
			}

			meleeTargetProvider.DrawGizmos(this.transform.localToWorldMatrix);
		}

		public void SetStealth(bool enabled)
		{
			// The sneak event fires only on a real change, but the animator is written on every
			// call.
			if (InStealth != enabled)
			{
				GlobalEvents.Invoke(new EnterSneakEvent(Owner, enabled));
			}

			InStealth = enabled;
			animator.SetBool("Stealth", InStealth);
		}

		private bool ShouldStopCombat()
		{
			// True when in combat with nothing held or reloading and the animator's MovementAmount
			// is at least the threshold (for example 0.8 against 0.75). It is also true in a
			// vehicle whenever no input is held.
			return
				(InCombat &&
				!IsReloading &&
				!HasWeaponInput &&
				animator.GetFloat("MovementAmount") >= stopCombatMovementThreshold)
				|| (currentVehicle != null && HasWeaponInput == false);
		}

		public void StartCombat()
		{
			// The melee target is refreshed even when combat is already active.
			UpdateMeleeTarget();
			if (InCombat)
			{
				return;
			}

			InCombat = true;
			var e = new StartCombatEvent(this);
			Owner.Events.Invoke(e);
			GlobalEvents.Invoke(e);
		}

		public void StopCombat()
		{
			if (!InCombat)
			{
				return;
			}

			// Input is released before InCombat changes, so listeners see a stopped weapon.
			StopUseWeapon();
			InCombat = false;
			var e = new StopCombatEvent(this);
			Owner.Events.Invoke(e);
			GlobalEvents.Invoke(e);
		}

		public bool HasWeapon(int id)
		{
			return GetWeapon(id) != null;
		}

		public Weapon GetWeapon(int id)
		{
			// Linear scan in list order: null entries are logged and skipped, the first weapon
			// with a matching Id wins, and null is returned when none match.
			foreach (var weapon in weapons)
			{
				if(weapon == null) { Debug.LogError("[EntityCombatController] Weapon is null!"); continue; }
				if (weapon.Id == id)
				{
					return weapon;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns false when no owned weapon has this id.
		/// </summary>
		public bool Equip(int id, bool instant = false)
		{
			var weapon = GetWeapon(id);
			return weapon != null && Equip(weapon, instant);
		}

		/// <summary>
		/// Passing null unequips. It returns false when the weapon is already equipped (unless
		/// allowReequip is set) or refuses CanEquip. On success it only tells the animator, and the
		/// swap itself happens in OnEquipWeaponAnimationEvent.
		/// </summary>
		public bool Equip(Weapon weapon, bool instant = false, bool allowReequip = false)
		{
			if (!allowReequip && weapon == EquipedWeapon)
			{
				return false;
			}

			if (weapon != null && !weapon.CanEquip())
			{
				return false;
			}

			StopUseWeapon();
			StopCombat();

			// Equipping a weapon not yet owned adds it to the list, so GetWeapon can resolve it
			// from the animator later.
			if(weapon != null && weapons.Contains(weapon) == false)
			{
				weapons.Add(weapon);
			}

			// Unequipping writes -1, which GetWeapon resolves to null unless some weapon uses that
			// id.
			int weaponId = weapon == null ? -1 : weapon.Id;
			animator.SetInteger("Weapon", weaponId);
			animator.SetBool("Fire", false);

			// With instant, the swap happens now. The flag set on the next line is harmless,
			// because the window then finds the animator weapon already equipped.
			if (instant)
			{
				OnEquipWeaponAnimationEvent();
			}

			waitingForAnimationEvent = true;
			StartCoroutine(WeaponSwitchWindow());

			return true;
		}

		/// <summary>
		/// Fallback for when the "EquipWeapon" animation event never fires: after one second it
		/// applies the animator's weapon if it still differs from the equipped one.
		/// </summary>
		private IEnumerator WeaponSwitchWindow()
		{
			yield return new WaitForSeconds(1);

			Weapon mecanimWeapon = GetWeapon(animator.GetInteger("Weapon"));
			if (waitingForAnimationEvent && mecanimWeapon != EquipedWeapon)
			{
				OnEquipWeaponAnimationEvent();
			}
		}

		private void InitWeaponSelection()
		{
			// Cleared first so Equip(startingWeapon) is not rejected as a re-equip. With no
			// starting weapon, null equals null and Equip returns false without touching the
			// animator.
			EquipedWeapon = null;

			// Unequip all
			foreach (var weapon in weapons)
			{
				if (weapon != null && weapon != startingWeapon)
				{
					weapon.Unequip();
				}
			}
			Equip(startingWeapon);
		}

		private void OnEquipWeaponAnimationEvent()
		{
			waitingForAnimationEvent = false;

			// The weapon comes from the animator parameter, not from the Equip argument, so the
			// latest Equip call wins when several overlap.
			var newWeapon = GetWeapon(animator.GetInteger("Weapon"));

			if (newWeapon == EquipedWeapon)
			{
				return;
			}

			var previousWeapon = EquipedWeapon;

			if (previousWeapon != null)
			{
				previousWeapon.Unequip();
			}

			EquipedWeapon = newWeapon;

			if (EquipedWeapon != null)
			{
				EquipedWeapon.Equip(Owner);
			}

			// EquipedMagazine is taken from the new weapon's children, so it is only non-null
			// while a weapon is equipped. The handler is moved from the old magazine to the new
			// one so it is never attached twice.
			var magazine = EquipedWeapon == null ? null : EquipedWeapon.GetComponentInChildren<Magazine>();
			if (magazine != EquipedMagazine)
			{
				if (EquipedMagazine != null)
				{
					EquipedMagazine.preventedFireEvent -= OnFireEmptyFirearm;
				}

				EquipedMagazine = magazine;

				if (EquipedMagazine != null)
				{
					EquipedMagazine.preventedFireEvent += OnFireEmptyFirearm;
				}
			}

			var e = new WeaponEquipedEvent(EquipedWeapon, previousWeapon);
			Owner.Events.Invoke(e);
			GlobalEvents.Invoke(e);

			// Unequipping ends combat.
			if(EquipedWeapon == null)
			{
				StopCombat();
			}
		}

		/// <summary>
		/// Returns false with no weapon or when input is already held. Actual firing starts in
		/// Update through UpdateWeaponState, and only weapons that support a combat stance enter
		/// combat.
		/// </summary>
		public bool StartUseWeapon()
		{
			if (EquipedWeapon == null ||
				HasWeaponInput)
			{
				return false;
			}

			if (EquipedWeapon.SupportsCombatStance)
			{
				StartCombat();
			}

			HasWeaponInput = true;
			return true;
		}

		/// <summary>
		/// Returns false when no input was held. StopUse is only called on a weapon that is in use.
		/// </summary>
		public bool StopUseWeapon()
		{
			if (!HasWeaponInput)
			{
				return false;
			}

			HasWeaponInput = false;
			if (EquipedWeapon != null && EquipedWeapon.InUse)
			{
				EquipedWeapon.StopUse();
			}

			return true;
		}

		/// <summary>
		/// Needs a magazine that can reload; because EquipedMagazine implies EquipedWeapon, the
		/// weapon calls below are reached only with a weapon equipped.
		/// </summary>
		public bool TryReload()
		{
			if (EquipedMagazine != null && EquipedMagazine.CanReload)
			{
				EquipedWeapon.StopUse();
				IsReloading = true;
				animator.SetBool("Reload", true);

				// Explosives finish reloading at once instead of waiting for the "ReloadMagazine"
				// animation event.
				if (EquipedWeapon.Id == WeaponTypes.EXPLOSIVES)
				{
					OnReloadAnimationEvent();
				}

				var e = new WeaponReloadEvent(EquipedWeapon);
				Owner.Events.Invoke(e);
				GlobalEvents.Invoke(e);

				// Fallback ends the reload after 2.5 seconds if no animation event did so first.
				StartCoroutine(WeaponReloadWindow());
				return true;
			}

			return false;
		}

		private IEnumerator WeaponReloadWindow()
		{
			yield return new WaitForSeconds(2.5f);

			if (IsReloading)
			{
				OnReloadAnimationEvent();
			}
		}

		private void UpdateWeaponState()
		{
			// A melee target takes priority: firearm use stops and a strike starts. The strike is
			// stopped and restarted by name, since StopCoroutine with a string only matches
			// coroutines started that way.
			if (HasMeleeTarget)
			{
				if (EquipedWeapon != null && EquipedWeapon.InUse)
				{
					StopUseWeapon();
				}

				StopCoroutine("StrikeTarget");
				StartCoroutine("StrikeTarget", currentMeleeTarget);
			}
			else if (EquipedWeapon != null && !EquipedWeapon.InUse)
			{
				// Only use the weapon if we are in combat stance if required
				if (!EquipedWeapon.SupportsCombatStance || animator.GetCurrentAnimatorStateInfo(0).IsTag("CombatReady"))
				{
					EquipedWeapon.StartUse();
				}
			}
		}

		private void OnWeaponFiredEvent(WeaponFiredEvent evt)
		{
			animator.SetTrigger("Fire");
		}

		/// <summary>
		/// Called by the magazine when a shot is blocked: it reloads if possible, otherwise it
		/// releases input and announces the empty trigger pull.
		/// </summary>
		private void OnFireEmptyFirearm()
		{
			if (TryReload() == false)
			{
				StopUseWeapon();
				var e = new EntityFireEmptyFirearmEvent(Owner, this);
				Owner.Events.Invoke(e);
				GlobalEvents.Invoke(e);
			}
		}

		/// <summary>
		/// Reached from the "ReloadMagazine" animation event, the explosives shortcut or
		/// WeaponReloadWindow, and ends the reload in all three cases. Use resumes if the trigger
		/// is still held.
		/// </summary>
		private void OnReloadAnimationEvent()
		{
			IsReloading = false;
			animator.SetBool("Reload", false);
			if (EquipedMagazine != null)
			{
				EquipedMagazine.Reload();
				var e = new WeaponReloadedEvent(EquipedWeapon);
				Owner.Events.Invoke(e);
				GlobalEvents.Invoke(e);

				if (HasWeaponInput)
				{
					EquipedWeapon.StartUse();
				}
			}
		}

		private void UpdateMeleeTarget()
		{
			// Targets are searched only when unarmed or holding a melee-capable weapon, and only
			// outside a vehicle; otherwise the target is cleared.
			bool shouldUpdateTarget = (EquipedWeapon == null || EquipedWeapon.SupportsMelee) && currentVehicle == null;
			currentMeleeTarget = shouldUpdateTarget ? meleeTargetProvider.FindTarget(transform.position, transform.forward) : null;
		}

		/// <summary>
		/// A strike takes the 0.3 s lunge, one more frame, then a 0.2 s recovery before Update
		/// resumes, about 0.5 s in total.
		/// </summary>
		private IEnumerator StrikeTarget(Transform target)
		{
			InMeleeAttack = true;

			animator.SetTrigger("Fire");
			animator.SetBool("MeleeAttack", true);
			yield return MoveTowardsTarget(target, 0.3f);
			yield return null;
			animator.SetBool("Fire", false);
			animator.SetBool("MeleeAttack", false);

			yield return new WaitForSeconds(0.2f);
			InMeleeAttack = false;
		}

		private YieldInstruction MoveTowardsTarget(Transform target, float duration = 0.5f)
		{
			return StartCoroutine(DoMoveTowardsTarget(target, duration));
		}

		private IEnumerator DoMoveTowardsTarget(Transform target, float duration = 0.5f)
		{
			// Directions are flattened to the XZ plane so the lunge never tilts the owner.
			var timer = new Timer(duration, false);

			Vector3 toTarget = (target.position - transform.position).x0z();
			while (timer && target != null)
			{
				toTarget = (target.position - transform.position).x0z();

				var dist = toTarget.magnitude;
				// Beyond 0.95 units the owner's IFlockMember is pushed toward the target. For
				// example, at distance 2 with deltaTime 0.02 the push is 2 along the unit
				// direction.
				if (dist > meleeAttackDistance)
				{
					var mover = (IFlockMember)Owner.GetComponentInChildren(typeof(IFlockMember));
					var force = (toTarget / dist) * (Time.deltaTime * meleeAttractionForce);
					mover.ApplyQueueForce(force);
				}

				// Turns toward the target faster as the timer progresses.
				transform.forward = Vector3.Slerp(transform.forward, toTarget, timer.progress);

				yield return null;
			}

			// Snaps to the last computed direction, which is kept even if the target was destroyed
			// during the loop.
			transform.forward = toTarget;
		}

		private void OnEnterVehicleEvent(EnterVehicleEvent evt)
		{
			if(evt.Passenger == this.Owner)
			{
				onFootWeapon = EquipedWeapon;
				StopUseWeapon();
				// The vehicle weapon is used only if one is set and CanUse allows it; otherwise
				// the owner rides unarmed.
				var weapon = (inVehicleWeapon != null && inVehicleWeapon.CanUse()) ? inVehicleWeapon : null;
				Equip(weapon, true);
				currentVehicle = evt.Vehicle;
			}
		}

		private void OnExitVehicleEvent(ExitVehicleEvent evt)
		{
			if (evt.Passenger == this.Owner)
			{
				currentVehicle = null;
				Equip(onFootWeapon, true);
			}
		}

		private void OnEntityDamagedEvent(EntityDamagedEvent evt)
		{
			// The signed angle between the reversed facing and the hit direction, both flattened
			// to XZ, tells the impact animation which side was hit.
			Vector2 forward = -Owner.transform.forward.xz();
			Vector2 impactDirection = evt.Info.ImpactDirection.xz();

			float aggressorAngle = Math2D.GetSignedAngle(forward, impactDirection);
			animator.SetFloat("ImpactAngle", aggressorAngle);
			animator.SetTrigger("Impact");
		}

		private void OnAnimationEvent(AnimationEvent evt)
		{
			// Animation event strings other than these two are ignored.
			switch (evt.stringParameter)
			{
				case "ReloadMagazine":
					OnReloadAnimationEvent();
					break;
				case "EquipWeapon":
					OnEquipWeaponAnimationEvent();
					break;
			}
		}
	}
}
