/*
 * A persistent unlockable whose unlocked flag lives in PlayerPrefs. CheckIfUnlocked either finds a
 * condition already met and stores the flag, or subscribes to every condition. The first condition
 * met then calls Unlock, which stores the flag and raises UnlockEvent. Lock only clears the flag.
 */
using UnityEngine;
using Sticky.Utils;
using System;

namespace Uncle
{
    public class UnlockableAsset : ScriptableObjectBase<UnlockableAsset>, IUnlockable
    {
        [SerializeField]
        protected UnlockableItem identifier;

        [SerializeField]
        protected SerializedString unlockNotification;

        [SerializeField]
        protected SerializedString unlockableName;

        [SerializeField]
        protected UnlockConditionAsset[] unlockConditions;

        public UnlockableItem Identifier { get { return identifier; } }
        public SerializedString UnlockNotification { get { return unlockNotification; } }
        public SerializedString UnlockableName { get { return unlockableName; } }
        public IUnlockCondition[] UnlockConditions { get { return unlockConditions; } }

        public bool IsUnlocked
        {
            get
            {
                // The key is the runtime type's full name plus the asset name; an UnlockableAsset
                // named Harbor uses "Uncle.UnlockableAssetHarbor". A value of 1 means unlocked,
                // and any other value or a missing key means locked, so subclasses use different
                // keys for the same asset name.
                return PlayerPrefs.GetInt(GetType() + name, 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(GetType() + name, value ? 1 : 0);
            }
        }

        public event Action<IUnlockable> UnlockEvent;

        public virtual bool CheckIfUnlocked()
        {
            if (!IsUnlocked)
            {
                foreach (IUnlockCondition unlockCondition in UnlockConditions)
                {
                    // One met condition is enough. This path stores the flag but does not raise
                    // UnlockEvent.
                    if (unlockCondition.ConditionHasBeenMet())
                    {
                        IsUnlocked = true;
                        return IsUnlocked;
                    }
                }
                // With an empty conditions array nothing is subscribed, and the result stays false
                // until Unlock is called.
                Subscribe();
            }
            return IsUnlocked;
        }

        public virtual void Unlock()
        {
            IsUnlocked = true;
            if (UnlockEvent != null)
            {
                UnlockEvent(this);
            }
        }

        public virtual void Lock()
        {
            IsUnlocked = false;
        }

        protected virtual void Subscribe()
        {
            foreach (IUnlockCondition unlockCondition in UnlockConditions)
            {
                // Removing first keeps repeated CheckIfUnlocked calls from stacking duplicate
                // handlers.
                unlockCondition.ConditionIsMet -= OnConditionMet;
                unlockCondition.ConditionIsMet += OnConditionMet;
            }
        }

        protected virtual void OnConditionMet(IUnlockCondition condition)
        {
            Unlock();
            // Detaching from every condition stops later conditions from unlocking again.
            foreach (IUnlockCondition unlockCondition in UnlockConditions)
            {
                unlockCondition.ConditionIsMet -= OnConditionMet;
            }
        }
    }
}
