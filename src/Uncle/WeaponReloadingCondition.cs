/*
 * Valid while the entity's combat controller reports a reload in progress; Start looks the
 * controller up once.
 */
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class WeaponReloadingCondition : AI.Condition
    {
        private EntityCombatController combatController;

        protected override bool IsValid
        {
            get { return this.combatController.IsReloading; }
        }

        public override void Start()
        {
            this.combatController = entity.GetComponentInChildren<EntityCombatController>();
        }
    }
}
