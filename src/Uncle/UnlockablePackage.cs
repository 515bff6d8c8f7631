/*
 * An unlockable that unlocks and locks a set of other assets along with itself. Unlock first
 * unlocks each content asset not yet unlocked, each raising its own UnlockEvent, and then unlocks
 * itself. Lock clears every content flag before its own.
 */
using UnityEngine;

namespace Uncle
{
    public class UnlockablePackage : UnlockableAsset
    {
        [SerializeField]
        private UnlockableAsset[] packageContents;
        
        public override void Unlock()
        {
            foreach (IUnlockable packageElement in packageContents)
            {
                if (!packageElement.IsUnlocked)
                {
                    packageElement.Unlock();
                }
            }
            base.Unlock();
        }

        public override void Lock()
        {
            foreach (IUnlockable packageElement in packageContents)
            {
                packageElement.Lock();
            }
            base.Lock();
        }
    }
}
