/*
 * Shooting state that, on activation, reports arrival at once if the entity can already see its
 * entity of interest from within weapon range. Otherwise it starts a coroutine that walks the
 * entity to random points inside that range. The coroutine waits while out of combat, takes a
 * point from RandomPositionInWeaponRangeProvider and tries to walk there. It stops on the first
 * accepted move, or after ten attempts, when it raises ArrivedAtPositionEvent. It runs with this
 * state as its context so that OnDeactivate can stop it.
 */
using System.Collections;
using UnityEngine;
using Sticky.Utils;
using Sticky.Utils.Nodes;

namespace Uncle
{
	[Classification("AI")]
	public class ShootAndStrafeInWeaponRangeState : ShootAtState
	{
		private const int MAX_NUM_SEARCH_CYCLES = 10;

		[SerializeField]
		private LayerMaskAsset lineOfSightLayerMaskAsset;

		private AIMovementController movementController;
		private RandomPositionInWeaponRangeProvider positionProvider;
		private int currentSearchCycle;
		private bool searchForPosition;

		protected override void Start()
		{
			base.Start();
			movementController = entity.GetComponentInChildren<AIMovementController>();
			positionProvider = entity.GetComponentInChildren<RandomPositionInWeaponRangeProvider>();
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			// Requires an equipped weapon, since its details drive the range test.
			var weaponDetails = WeaponDatabase.GetWeaponWithID(combatController.EquipedWeapon.Id);
			// Without an entity of interest, the entity counts as out of range and falls through
			// to the search.
			bool isInRange = suspicion.EntityOfInterest == null ? false : IsInRange(suspicion.EntityOfInterest.transform, entity.transform, weaponDetails);
			bool canSee = CanSeeEntityOfInterest(lineOfSightLayerMaskAsset);

			if (isInRange && canSee)
			{
				entity.Events.Invoke(new ArrivedAtPositionEvent(entity.transform.position));
			}
			else
			{
				movementController.LookAtTargetLocation = false;
				searchForPosition = true;
				currentSearchCycle = 0;
				// Passing this state as the context ties the coroutine to it, which lets
				// OnDeactivate check for it and stop it.
				CoroutineService.StartCoroutineStatic(Move(), this);
			}
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			movementController.LookAtTargetLocation = true;

			if (CoroutineService.HasContextStatic(this))
			{
				CoroutineService.StopContextStatic(this);
			}
		}

		IEnumerator Move()
		{
			while (searchForPosition)
			{
				// Time spent waiting out of combat does not use up search cycles.
				while (!combatController.InCombat)
				{
					yield return null;
				}

				if (currentSearchCycle >= MAX_NUM_SEARCH_CYCLES)
				{
					entity.Events.Invoke(new ArrivedAtPositionEvent(entity.transform.position));
					break;
				}

				// Every read of Target draws a fresh random point. The first read only checks that
				// a point exists, and the second supplies the position used.
				if (positionProvider.Target.HasValue)
				{
					var position = positionProvider.Target.Value;
					searchForPosition = !moveAction.TryMove(position, AIMovementController.MovementType.Walk);
				}
				else
				{
					searchForPosition = true;
				}

				// No yield follows an attempt, so while in combat, several failed attempts can run
				// within a single frame.
				currentSearchCycle++;
			}
		}

		/// <summary>
		/// Uses the true distance, not the squared one. For example, ranges 5 and 20 accept
		/// distances from 5 through 20, inclusive.
		/// </summary>
		private static bool IsInRange(Transform target, Transform source, WeaponDetails weaponDetails)
		{
			var distance = Vector3.Distance(source.position, target.position);
			var minRangeCheck = distance >= weaponDetails.MinRangeAI;
			var isWithinMaxRange = distance <= weaponDetails.MaxRangeAI;

			return minRangeCheck && isWithinMaxRange;
		}
	}
}
