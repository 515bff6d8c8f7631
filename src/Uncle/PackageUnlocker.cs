/*
 * On Awake, walks every UnlockableItem enum value, fetches its unlockable from the
 * UnlockableService and runs CheckIfUnlocked on each UnlockableAsset. Conditions that are already
 * met are stored as unlocked, and unmet ones start listening.
 */
using UnityEngine;
using Sticky.Utils.Services;

namespace Uncle
{
    public class PackageUnlocker : MonoBehaviour
    {
        protected void Awake()
        {
            InitializeUnlockables();
        }

        private void InitializeUnlockables()
        {
            UnlockableItem[] unlockables = (UnlockableItem[])System.Enum.GetValues(typeof(UnlockableItem));
            UnlockableService unlockService = ServiceLocator.Instance.Get<UnlockableService>();

            for (int i = 0; i < unlockables.Length; i++)
            {
                IUnlockable item = unlockService.GetUnlockable(unlockables[i]);

                // Items with no service entry come back null and fail this type test, so they are
                // skipped.
                if (item is UnlockableAsset)
                {
                    UnlockableAsset asset = (UnlockableAsset)item;
                    asset.CheckIfUnlocked();
                }
            }
        }
    }
}
