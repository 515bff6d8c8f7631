/*
 * Announces weapon unlocks with WeaponUnlockedEvent. At Awake it announces each asset that is
 * already unlocked, and later it announces each remaining asset once, when that asset's
 * UnlockEvent fires. OnDestroy removes any subscriptions still pending; removing a handler that
 * was never added has no effect on a C# event.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
    public class WeaponUnlocker : MonoBehaviour
    {
        [SerializeField]
        private WeaponUnlockIdentifier[] unlockables;

        /// <summary>
        /// Pairs an unlockable asset with the weapon whose Id is announced.
        /// </summary>
        [System.Serializable]
        private struct WeaponUnlockIdentifier
        {
            public UnlockableAsset unlockable;
            public Weapon weapon;
        }

        protected void Awake()
        {
            foreach (WeaponUnlockIdentifier identifier in unlockables)
            {
                if (identifier.unlockable.CheckIfUnlocked())
                {
                    GlobalEvents.Invoke<WeaponUnlockedEvent>(new WeaponUnlockedEvent(identifier.weapon.Id));
                }
                else
                {
                    identifier.unlockable.UnlockEvent += OnWeaponUnlocked;
                }
            }
        }

        protected void OnDestroy()
        {
            foreach (WeaponUnlockIdentifier identifier in unlockables)
            {
                identifier.unlockable.UnlockEvent -= OnWeaponUnlocked;
            }
        }

        void OnWeaponUnlocked(IUnlockable unlockable)
        {
            foreach (WeaponUnlockIdentifier identifier in unlockables)
            {
                // The match is by reference to the asset that raised the event. The handler
                // unsubscribes from that asset and stops at the first match.
                if (unlockable == identifier.unlockable)
                {
                    GlobalEvents.Invoke<WeaponUnlockedEvent>(new WeaponUnlockedEvent(identifier.weapon.Id));
                    identifier.unlockable.UnlockEvent -= OnWeaponUnlocked;
                    return;
                }
            }
        }
    }
}
