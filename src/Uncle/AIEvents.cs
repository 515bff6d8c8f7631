/*
 * Global events about stealth, water and what the AI perceives. The stealth and water events carry
 * no data and signal only by their type; the detectable events name the Detectable that was
 * noticed or lost, and the focus event carries a world position.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle {
    public class ActivatedStealthEvent : IGlobalEvent { }

    public class DeactivatedStealthEvent : IGlobalEvent { }

    public class EnteredWaterEvent : IGlobalEvent { }

    public class ExitedWaterEvent : IGlobalEvent { }

    public class LostDetectableEvent : IGlobalEvent {
        public readonly Detectable Detectable;

        public LostDetectableEvent(Detectable detectable) {
            Detectable = detectable;
        }
    }

    public class NoticedDetectableEvent : IGlobalEvent {
        public readonly Detectable Detectable;

        public NoticedDetectableEvent(Detectable detectable) {
            Detectable = detectable;
        }
    }

    public class FocussingOnPositionEvent : IGlobalEvent {
        public readonly Vector3 Position;

        public FocussingOnPositionEvent(Vector3 position) {
            Position = position;
        }
    }
}
