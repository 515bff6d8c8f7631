/*
 * A serializable entry tying an UnlockableAsset to the characters allowed to use it, its item key
 * and the items it turns off. An entry is enabled only when the asset is unlocked and a per-entry
 * PlayerPrefs flag is 1. OnChanged listeners hear both unlocks of the asset and every write to
 * IsEnabled.
 */
using System;
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
    [Serializable]
    public class UnlockableData
    {
        public UnlockableAsset Unlockable;
        public CharacterID[] Characters;
        public UnlockableItem Item;
        public UnlockableItem[] DisableOtherItems;

        public Action<UnlockableItem> OnChanged
        {
            get { return onItemChanged; }
            // Because += and -= on this property read it and then write it, every subscription
            // passes through here. The asset's UnlockEvent is hooked on the first write only.
            set
            {
                onItemChanged = value;

                if (!registeredUnlockable)
                {
                    Unlockable.UnlockEvent += OnUnlocked;
                    registeredUnlockable = true;
                }
            }
        }

        public bool IsEnabled
        {
            get { return Unlockable.IsUnlocked && PlayerPrefs.GetInt(PlayerPrefsId, 0) == 1; }
            set
            {
                // Writing fires OnChanged even when the stored value does not change, and for
                // false as well as true.
                PlayerPrefs.SetInt(PlayerPrefsId, (value ? 1 : 0));
                if (OnChanged != null)
                {
                    OnChanged(Item);
                }
            }
        }

        public bool IsAllowed
        {
            get
            {
                // Player data is looked up on first use and then cached.
                if (playerData == null)
                {
                    playerData = ServiceLocator.Instance.Get<PlayerDataService>().Instance;
                }

                return Characters != null && Characters.Contains(playerData.SelectedCharacter);
            }
        }

        private event Action<UnlockableItem> onItemChanged;
        private PlayerDataInterfaceInstance playerData;
        string unlockPlayerNames;
        string PlayerPrefsId
        {
            get
            {
                // The character list is joined without separators and cached. For example, an
                // asset named Car with characters whose text forms are A and B gives the key
                // "Car_AB".
                if (string.IsNullOrEmpty(unlockPlayerNames) && Characters != null)
                {
                    unlockPlayerNames = string.Empty;
                    for (int i = 0; i < Characters.Length; i++)
                    {
                        unlockPlayerNames += Characters[i];
                    }
                }
                return Unlockable.name + "_" + unlockPlayerNames;
            }
        }

        bool registeredUnlockable;

        private void OnUnlocked(IUnlockable obj)
        {
            if (OnChanged != null)
            {
                OnChanged(Item);
            }
        }
    }
}
