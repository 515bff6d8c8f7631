/*
 * Valid when the entity of interest lies outside the equipped weapon's AI range band. The band
 * runs from MinRangeAI to MaxRangeAI and includes both ends. Without a target or a weapon the
 * condition is false.
 */
using UnityEngine;
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class TargetOutOfWeaponRangeCondition : AI.Condition
    {
        private EntityCombatController combatController;
        private SuspicionController suspicionController;

        protected override bool IsValid
        {
            get
            {
                if(this.suspicionController.EntityOfInterest == null)
                {
                    return false;
                }

                if (this.combatController.EquipedWeapon == null)
                {
                    return false;
                }

                var weapon = WeaponDatabase.GetWeaponWithID(this.combatController.EquipedWeapon.Id);
                var distance = Vector3.Distance(entity.transform.position, this.suspicionController.EntityOfInterest.transform.position);
                var isAbove = distance >= weapon.MinRangeAI;
                var isBelow = distance <= weapon.MaxRangeAI;
                // With min 3 and max 20, a distance of 25 or 2 gives true, while 3, 10 or 20 gives
                // false.
                return !isAbove || !isBelow;
            }
        }

        public override void Start()
        {
            this.combatController = entity.GetComponentInChildren<EntityCombatController>();
            this.suspicionController = entity.GetComponentInChildren<SuspicionController>();
        }
    }
}
