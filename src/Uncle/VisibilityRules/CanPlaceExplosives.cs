/*
 * Visibility rule for placing explosives. The local player's explosives must be equippable, have
 * ammo in the clip, be the equipped weapon and report CanPlace. Player, combat controller,
 * explosives and magazine are cached, and all four are looked up again whenever any of them is
 * null.
 */
using Sticky.Utils;

namespace Uncle.VisibilityRules {
	public class CanPlaceExplosives : VisibilityRule
	{
		private EntityCombatController combatController;
		private Entity playerEntity;
		private ExplosivesManager explosives;
		private ExplosivesMagazine magazine;

		public CanPlaceExplosives ()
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

			// A missing magazine or an AmmoInClip of 0 or less leaves nothing to place.
			if(magazine==null || magazine.AmmoInClip<=0) {
				return false;
			}

			if(combatController.EquipedWeapon==null || combatController.EquipedWeapon.Id!=WeaponTypes.EXPLOSIVES) {
				return false;
			}

			if(!explosives.CanPlace()) {
				return false;
			}

			return true;
		}
	}
}
