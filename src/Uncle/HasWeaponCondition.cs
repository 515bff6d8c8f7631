/*
 * Valid when the equipped weapon's id equals the configured id. The controller must be on the
 * entity's own object, not on a child.
 */
using UnityEngine;
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class HasWeaponCondition : AI.Condition
    {
        [SerializeField]
        private int weaponId;

        private EntityCombatController combatController;

        protected override bool IsValid
        {
            // The truth test on the weapon comes first, so Id is read only when a weapon is
            // equipped.
            get { return this.combatController.EquipedWeapon && this.combatController.EquipedWeapon.Id == this.weaponId; }
        }

        public override void Start()
        {
            combatController = entity.GetComponent<EntityCombatController>();
        }

        public override string DisplayName()
        {
            return "HasWeaponCondition" + (negate ? " != " : " = ") + this.weaponId;
        }
    }
}
