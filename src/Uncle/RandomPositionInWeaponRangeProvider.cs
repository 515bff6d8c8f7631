/*
 * Picks a point on the line from the owner to its entity of interest, short of the target by a
 * random distance within the equipped weapon's AI range. It returns null while there is no entity
 * of interest.
 */
using UnityEngine;

namespace Uncle
{
	public class RandomPositionInWeaponRangeProvider : AI.TargetProvider
	{
		private Sticky.Utils.Entity owner;
		private SuspicionController suspicionController;
		private EntityCombatController combatController;

		public override Vector3? Target
		{
			get
			{
				if(suspicionController.EntityOfInterest == null)
				{
					return null;
				}

				var entityOfInterestPos = suspicionController.EntityOfInterest.transform.position;
				var weaponDetails = WeaponDatabase.GetWeaponWithID(combatController.EquipedWeapon.Id);
				var dirFromTarget = (entityOfInterestPos - owner.transform.position).normalized;
				var distanceFromTarget = Random.Range(weaponDetails.MinRangeAI, weaponDetails.MaxRangeAI);
				// Steps back from the target toward the owner. With a range of 5 to 15 and a draw
				// of 10, the point lies 10 units from the target on the owner's side. Each read
				// draws a new random distance.
				return entityOfInterestPos - distanceFromTarget * dirFromTarget;
			}
		}

		protected void Awake()
		{
			owner = GetComponentInParent<Sticky.Utils.Entity>();
			suspicionController = owner.GetComponentInChildren<SuspicionController>();
			combatController = owner.GetComponentInChildren<EntityCombatController>();
		}
	}
}
