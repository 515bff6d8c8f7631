/*
 * A condition that can be polled and that raises an event with itself when met.
 */
using System;

namespace Uncle
{
    public interface IUnlockCondition
    {
        event Action<IUnlockCondition> ConditionIsMet;

        bool ConditionHasBeenMet();
    }
}
