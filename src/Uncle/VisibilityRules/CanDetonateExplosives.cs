/*
 * Visibility rule for detonating explosives. The local player's ExplosivesManager must be
 * equippable, be the equipped weapon and report CanDetonate. Player, combat controller, explosives
 * and magazine are cached, and all four are looked up again whenever any of them is null.
 */
using Sticky.Utils;

namespace Uncle.VisibilityRules {
	public class CanDetonateExplosives : VisibilityRule
	{
		private EntityCombatController combatController;
		private Entity playerEntity;
		private ExplosivesManager explosives;
		private ExplosivesMagazine magazine;

		public CanDetonateExplosives ()
		{
		}

		public override bool Validate ()
		{

			if(playerEntity==null || combatController==null || explosives==null || magazine==null) {
				playerEntity = EntityUtils.GetLocalPlayer();

				if(playerEntity==null) {
					return false;
				}

				combatController = playerEntity.GetComponent<EntityCombatController>();
				explosives = combatController.GetWeapon(WeaponTypes.EXPLOSIVES) as ExplosivesManager;
				magazine = explosives!=null ? explosives.GetComponent<ExplosivesMagazine>() : null;
			}

			if(explosives==null) {
				return false;
			}

			if(!explosives.CanEquip()) {
				return false;
			}

			// EquipedWeapon is null when nothing is held, which fails the rule.
			if(combatController.EquipedWeapon==null || combatController.EquipedWeapon.Id!=WeaponTypes.EXPLOSIVES) {
				return false;
			}

			if(!explosives.CanDetonate()) {
				return false;
			}

			return true;
		}
	}
}
