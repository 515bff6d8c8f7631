/*
 * A named thing that can be locked or unlocked and reports which it is.
 */
using Sticky.Utils;

namespace Uncle
{
    public interface IUnlockable
    {
        bool IsUnlocked { get; }

        SerializedString UnlockableName { get; }

        void Unlock();

        void Lock();
    }
}
