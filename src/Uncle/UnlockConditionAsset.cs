using System;
using UnityEngine;

namespace Uncle
{
    /// <summary>
    /// An asset that tells when an unlockable may unlock; the kinds of condition derive from it.
    /// </summary>
    public abstract class UnlockConditionAsset : ScriptableObject, IUnlockCondition
    {
        public abstract event Action<IUnlockCondition> ConditionIsMet;

        public abstract bool ConditionHasBeenMet();
    }
}
