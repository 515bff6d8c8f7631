/*
 * A service asset that holds the configured UnlockableData entries and answers questions about
 * them by UnlockableItem. Lookups scan the array and take the first entry whose Item matches, so
 * any later duplicates are never seen; a missing item yields null, false or no action. Activate
 * unlocks the asset and, when allowed, enables the entry and switches off the items it excludes.
 * Deactivate only clears the enabled flag and leaves the asset unlocked.
 */
using System;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
    public class UnlockableService : ScriptableObject, IService
    {
        [SerializeField]
        private UnlockableData[] unlocks;

        public event Action<IUnlockable> UnlockEvent;

        public UnlockableItem GetUnlockableItem(IUnlockable item)
        {
            for (int i = 0; i < unlocks.Length; i++)
            {
                if (unlocks[i].Unlockable == item)
                {
                    return unlocks[i].Item;
                }
            }

            // The reverse lookup compares by reference; an asset not in the array gets
            // RockCrawler.
            return UnlockableItem.RockCrawler;
        }

        public IUnlockable GetUnlockable(UnlockableItem item)
        {
            var data = GetUnlockableData(item);
            return (data != null) ? data.Unlockable : null;
        }

        public bool IsEnabled(UnlockableItem item)
        {
            var data = GetUnlockableData(item);
            return (data != null && data.IsEnabled);
        }

        public bool IsAllowed(UnlockableItem item)
        {
            var data = GetUnlockableData(item);
            return (data != null && data.IsAllowed);
        }

        public void Activate(UnlockableItem item, bool force = false)
        {
            var data = GetUnlockableData(item);

            if (data != null)
            {
                // The asset is unlocked even when the selected character is not allowed; only
                // enabling depends on IsAllowed.
                data.Unlockable.Unlock();
                if (data.IsAllowed || force)
                {
                    // force lets a caller enable the item for a character outside the entry's
                    // list.
                    data.IsEnabled = true;
                    // Each excluded item is switched off, so enabling one item of a mutually
                    // exclusive group disables the rest. Each of those writes raises that item's
                    // OnChanged.
                    for (int i = 0; i < data.DisableOtherItems.Length; i++)
                    {
                        Deactivate(data.DisableOtherItems[i]);
                    }
                }
            }
        }

        public void Deactivate(UnlockableItem item)
        {
            var data = GetUnlockableData(item);

            if (data != null)
            {
                data.IsEnabled = false;
            }
        }

        public void SubscribeOnChanged(Action<UnlockableItem> callback, UnlockableItem item)
        {
            var data = GetUnlockableData(item);

            if (data != null)
            {
                // This goes through the OnChanged property, which also hooks the asset's unlock
                // event on first use.
                data.OnChanged += callback;
            }
        }

        public void UnsubscribeOnChanged(Action<UnlockableItem> callback, UnlockableItem item)
        {
            var data = GetUnlockableData(item);
            
            if (data != null)
            {
                data.OnChanged -= callback;
            }
        }

        private UnlockableData GetUnlockableData(UnlockableItem item)
        {
            // A null array is treated as empty.
            if (unlocks != null)
            {
                for (int i = 0; i < unlocks.Length; i++)
                {
                    if (unlocks[i].Item == item)
                    {
                        return unlocks[i];
                    }
                }
            }

            return null;
        }

        private void OnUnlockableUnlocked(IUnlockable item)
        {
            if (!item.IsUnlocked)
            {
                UnlockEvent(item);
            }
        }
    }
}
