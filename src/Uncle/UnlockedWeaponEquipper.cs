/*
 * Reacts to changes of configured unlockable items by granting the matching weapon to the local
 * player. For each lookup it listens to that item's OnChanged. When one fires, every weapon in the
 * set with the configured ID is announced with WeaponUnlockedEvent, the player's inventory
 * receives 100 rounds of its ammo type, and a pickup notification opens. OnChanged is raised by
 * unlocks and by every write to the item's enabled flag, so the grant runs on each such change.
 */
using UnityEngine;
using Sticky.Utils;
using Sticky.Utils.Services;

namespace Uncle
{
    public class UnlockedWeaponEquipper : MonoBehaviour
    {
        [SerializeField]
        private WeaponLookup[] weaponLookups;

        private UnlockableService unlockableService;


        protected void Awake()
        {
            unlockableService = ServiceLocator.Instance.Get<UnlockableService>();
        }

        protected void OnEnable()
        {
            for (int i = 0; i < weaponLookups.Length; i++)
            {
                unlockableService.SubscribeOnChanged(OnWeaponPickedUp, weaponLookups[i].UnlockItem);
            }
        }

        protected void OnDisable()
        {
            for (int i = 0; i < weaponLookups.Length; i++)
            {
                unlockableService.UnsubscribeOnChanged(OnWeaponPickedUp, weaponLookups[i].UnlockItem);
            }
        }

        private void OnWeaponPickedUp(UnlockableItem item)
        {
            for (int i = 0; i < weaponLookups.Length; i++)
            {
                if (weaponLookups[i].UnlockItem == item)
                {
                    foreach (var weapon in WeaponDatabase.GetWeapons(weaponLookups[i].Weapon))
                    {
                        if (weapon.ID == weaponLookups[i].WeaponId)
                        {
                            GlobalEvents.Invoke<WeaponUnlockedEvent>(new WeaponUnlockedEvent(weapon.ID));
                            // This assumes a local player exists with an Inventory among its
                            // children.
                            EntityUtils.GetLocalPlayer().GetComponentInChildren<Inventory>().AddAmmoAmount(weapon.AmmoType, 100);
                            INotification timedNotification = new AnimatedTimedNotification(1f, 1f, 3f, NotificationType.WeaponPickup, weapon.PickupText, weapon.InventoryButton);
                            timedNotification.Open();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps one unlockable item to a weapon set and the ID of the weapon within it.
        /// </summary>
        [System.Serializable]
        private class WeaponLookup
        {
            public UnlockableItem UnlockItem;
            public WeaponSet Weapon;
            public int WeaponId;
        }
    }
}
