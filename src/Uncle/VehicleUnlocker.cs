/*
 * Controls a vehicle's doors. They are shown at once if the asset is already unlocked; otherwise
 * they stay hidden until the local player enters this trigger while the selected character's game
 * unlocks hold the asset's identifier. On such an entry the doors appear, FoundUnlockItemEvent is
 * raised and the component disables itself. Without the unlock, a localized locked message is
 * shown as long as every door is still hidden.
 */
using UnityEngine;
using Sticky.Utils.Services;
using Sticky.Utils.Localization;
using Sticky.Utils;

namespace Uncle
{
    public class VehicleUnlocker : MonoBehaviour
    {
        [SerializeField]
        UnlockableAsset unlockableAsset;

        [SerializeField]
        private GameObject[] doors;

        protected void OnEnable()
        {
            if (unlockableAsset.CheckIfUnlocked())
            {
                // Disabling marks the vehicle as done, which OnTriggerEnter checks.
                enabled = false;
                for (int i = 0; i < doors.Length; i++)
                {
                    doors[i].SetActive(true);
                }
            }
            else
            {
                for (int i = 0; i < doors.Length; i++)
                {
                    doors[i].SetActive(false);
                }
            }
        }

        protected void OnTriggerEnter(Collider other)
        {
            Entity player;

            EntityUtils.IsPlayer(other, out player);
            if (player != EntityUtils.GetLocalPlayer())
            {
                return;
            }
            // Unity still delivers trigger messages to a disabled MonoBehaviour, so the enabled
            // flag has to be tested here.
            if (!enabled)
            {
                return;
            }
            if (EntityUtils.IsPlayer(other) && ServiceLocator.Instance.Get<PlayerDataService>().SelectedCharacterData.GameUnlocks.HasKey(unlockableAsset.Identifier))
            {
                for (int i = 0; i < doors.Length; i++)
                {
                    doors[i].SetActive(true);
                }

                GlobalEvents.Invoke<FoundUnlockItemEvent>(new FoundUnlockItemEvent(unlockableAsset.Identifier));
                enabled = false;
            }
            else if (EntityUtils.IsPlayer(other) && !ServiceLocator.Instance.Get<PlayerDataService>().SelectedCharacterData.GameUnlocks.HasKey(unlockableAsset.Identifier) && AreDoorsLocked())
            {
                // This is the localization table and key for the locked-vehicle popup.
                StringItem localizedTextLockText = new LocalizedStringItem("Unlockables", "popup_vehiclelocked");
                INotification timedNotification = new AnimatedTimedNotification(3f, 3f, 10f, NotificationType.Normal, localizedTextLockText);
                timedNotification.Open();
            }
        }

        /// <summary>
        /// Returns true when no door is active, including when the array is empty.
        /// </summary>
        bool AreDoorsLocked()
        {
            bool areLocked = true;
            for (int i = 0; i < doors.Length; i++)
            {
                if (doors[i].GetActive())
                {
                    areLocked = false;
                }
            }
            return areLocked;
        }
    }
}
