/*
 * Adds an equip condition to the Weapon above it. The condition always allows equipping in
 * multiplayer; otherwise it allows it only when the weapon's Id is in the selected character's
 * weapon unlock list.
 */
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle {

    public class WeaponUnlockCondition : MonoBehaviour {

        private GameService gameService;

        private PlayerDataInterfaceWeapon characterData;

        private Weapon weapon;

        protected void Awake() {
            gameService = ServiceLocator.Instance.Get<GameService>();
            // Both results are captured once in Awake and reused by every check.
            characterData = ServiceLocator.Instance.Get<PlayerDataService>().SelectedCharacterData.WeaponInterface;

            weapon = GetComponentInParent<Weapon>();
            weapon.AddEquipCondition( IsUnlocked );
        }

        protected void OnDestroy() {
            if( weapon != null ) {
                weapon.RemoveEquipCondition( IsUnlocked );
            }
        }

        private bool IsUnlocked( Weapon checkWeapon ) {

            if( gameService.CurrentMode == GameService.Mode.MultiPlayer ) {
                return true;
            }

            // A linear search: unlocks {2, 5} allow a weapon with Id 5 and refuse one with Id 3.
            foreach( int id in characterData.WeaponUnlocks ) {
                if( id == checkWeapon.Id ) {
                    return true;
                }
            }

            return false;
        }
    }
}
