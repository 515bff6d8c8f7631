/*
 * Global events of the unlock codes: a code entered, a code found valid, and an item found for the
 * character. UnlockMessageService takes a valid code, activates its item and then raises
 * UnlockCodeSuccessful with that item.
 */
using Sticky.Utils;

namespace Uncle
{
    public class UnlockValidCodeEvent : IGlobalEvent
    {
        /// <summary>
        /// Compared with the codes in UncleConfiguration; a code that matches none of them unlocks
        /// nothing.
        /// </summary>
        public readonly string Code;

        public UnlockValidCodeEvent(string code)
        {
            Code = code;
        }
    }

    public class UnlockCodeEnteredEvent : IGlobalEvent
    {
        public readonly string Code;

        public UnlockCodeEnteredEvent(string code)
        {
            Code = code;
        }
    }

    public class UnlockCodeSuccessful : IGlobalEvent
    {
        public readonly UnlockableItem Item;

        public UnlockCodeSuccessful(UnlockableItem item)
        {
            Item = item;
        }
    }

    /// <summary>
    /// The player found an item that is unlocked for the character (raised by VehicleUnlocker).
    /// </summary>
    public class FoundUnlockItemEvent : IGlobalEvent
    {
        public readonly UnlockableItem Item;

        public FoundUnlockItemEvent(UnlockableItem item)
        {
            Item = item;
        }
    }
}
