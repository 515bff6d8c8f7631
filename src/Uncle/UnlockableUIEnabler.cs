/*
 * Drives one unlockable's menu entry, which shows either a locked or an unlocked look. The locked
 * look dims the background and icon; the unlocked look restores the original colours, shows the
 * unlock container and sets toggles to whether the item is enabled. OnEnable always starts from
 * the locked look and switches if the asset is already unlocked. Afterwards the entry refreshes on
 * the item's OnChanged notifications and on each entered unlock code, and toggling calls the
 * UnlockableService to activate or deactivate the item.
 */
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Uncle
{
    public class UnlockableUIEnabler : MonoBehaviour
    {
        [SerializeField]
        private GameObject unlockContainer;

        [SerializeField]
        private GameObject lockedContainer;

        [SerializeField]
        private UnlockableAsset unlockableAsset;

        [SerializeField]
        private Toggle toggle;

        [SerializeField]
        private Toggle disableToggle;

        [SerializeField]
        private Image unlockIcon;

        Image backgroundBox;
        Color enabledColour;
        Color disabledColour;

        private UnlockableService unlockService;

        private int lastSetFrame;

        protected void Awake()
        {
            unlockService = ServiceLocator.Instance.Get<UnlockableService>();
        }

        protected void OnEnable()
        {
            UnlockableItem item = unlockService.GetUnlockableItem(unlockableAsset);
            backgroundBox = GetComponent<Image>();
            // The image's current colour is kept as the unlocked colour before it is overwritten
            // below.
            enabledColour = backgroundBox.color;
            // Near-black at 30% opacity is used for the locked background.
            disabledColour = new Color(0.04f, 0.04f, 0.04f, 0.3f);

            backgroundBox.color = disabledColour;

            // The icon keeps its colour but drops to 30% opacity while locked.
            unlockIcon.color = new Color(1f, 1f, 1f, 0.3f);

            unlockContainer.SetActive(false);
            lockedContainer.SetActive(true);

            if (unlockableAsset != null)
            {
                if (unlockableAsset.IsUnlocked)
                {
                    Unlock();
                }

                // Item changes, including unlocks of the asset, call OnUnlockEvent to switch to
                // the unlocked look.
                unlockService.SubscribeOnChanged(OnUnlockEvent, item);

                if (toggle != null)
                {
                    // The listener is removed and then added, so re-enabling never registers it
                    // twice.
                    toggle.onValueChanged.RemoveListener(OnToggleChanged);
                    toggle.onValueChanged.AddListener(OnToggleChanged);
                }
            }

            // An entered code may unlock the asset, so the look is re-checked after every entry.
            GlobalEvents.Subscribe<UnlockCodeEnteredEvent>(SuccessfulUnlock);
        }

        protected void OnDisable()
        {
            UnlockableItem item = unlockService.GetUnlockableItem(unlockableAsset);
            unlockService.UnsubscribeOnChanged(OnUnlockEvent, item);

            if (toggle != null)
            {
                toggle.onValueChanged.RemoveListener(OnToggleChanged);
            }

            GlobalEvents.Unsubscribe<UnlockCodeEnteredEvent>(SuccessfulUnlock);
        }

        private void OnToggleChanged(bool isOn)
        {
       	    UnlockableItem item = unlockService.GetUnlockableItem(unlockableAsset);

            // The handler is detached during the change so the OnChanged raised by Activate or
            // Deactivate cannot call Unlock and rewrite the toggles mid-update. It is reattached
            // afterwards.
            unlockService.UnsubscribeOnChanged(OnUnlockEvent, item);

            if (isOn)
            {
                // The call is forced, so the toggle enables the item even for a character not in
                // the entry's list.
                unlockService.Activate(item, true);
            }
            else
            {
                unlockService.Deactivate(item);
            }

            unlockService.SubscribeOnChanged(OnUnlockEvent, item);
        }

        private void Unlock()
        {
            unlockContainer.SetActive(true);
            lockedContainer.SetActive(false);

            backgroundBox.color = enabledColour;

            unlockIcon.color = Color.white;

            if (toggle != null && disableToggle != null)
            {
       	    	UnlockableItem item = unlockService.GetUnlockableItem(unlockableAsset);

                // Setting isOn from code raises onValueChanged. Removing the listener keeps this
                // sync from calling Activate or Deactivate.
                toggle.onValueChanged.RemoveListener(OnToggleChanged);

                toggle.isOn = unlockService.IsEnabled(item);
                // The second toggle shows the inverse state: an enabled item gives true on the
                // first toggle and false on this one.
                disableToggle.isOn = !unlockService.IsEnabled(item);

                toggle.onValueChanged.AddListener(OnToggleChanged);
            }
        }

        private void SuccessfulUnlock(UnlockCodeEnteredEvent evt)
        {
            if (unlockableAsset.IsUnlocked)
            {
                Unlock();
            }
        }

        private void OnUnlockEvent(UnlockableItem item)
        {
            if (unlockableAsset.IsUnlocked)
            {
                Unlock();
            }
        }
    }
}
