/*
 * Valid when the entity of interest is closer than the equipped weapon's minimum AI range. The
 * weapon data is fetched from WeaponDatabase by id on each read.
 */
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class TargetCloserThanMinWeaponRangeCondition : AI.Condition
    {
        private EntityCombatController combatController;
        private SuspicionController suspicionController;

        protected override bool IsValid
        {
            get
            {
                // False when there is no target.
                if (this.suspicionController.EntityOfInterest == null)
                {
                    return false;
                }

                // False when no weapon is equipped, since there is no range to compare.
                if (this.combatController.EquipedWeapon == null)
                {
                    return false;
                }

                var weapon = WeaponDatabase.GetWeaponWithID(this.combatController.EquipedWeapon.Id);
                var toVector = this.suspicionController.EntityOfInterest.transform.position - entity.transform.position;
                var distanceSqr = toVector.sqrMagnitude; //Doing square magnitude, because its faster and will work fine. Read more about it https://en.wikipedia.org/wiki/Magnitude_(vector_spaces)#Euclidean_vector_space
                // Both sides are squared: with a minimum range of 3 the limit is 9, so a target
                // 2.5 away (6.25) counts as too close.
                return distanceSqr < weapon.MinRangeAI * weapon.MinRangeAI;
            }
        }

        public override void Start()
        {
            this.combatController = entity.GetComponentInChildren<EntityCombatController>();
            this.suspicionController = entity.GetComponentInChildren<SuspicionController>();
        }
    }
}
