/*
 * Carries the three debug-overlay flags that AIDebug copies when it receives this event; the
 * properties are set only by the constructor and are read-only to other code.
 */
using Sticky.Utils;

namespace Uncle {
    public class AIDebugEvent : IGlobalEvent {
        public AIDebugEvent(bool showViewingCone, bool showSuspicion, bool showState) {
            ShowViewingCone = showViewingCone;
            ShowSuspicion = showSuspicion;
            ShowState = showState;
        }

        public bool ShowViewingCone {
            get;
            private set;
        }

        public bool ShowSuspicion {
            get;
            private set;
        }

        public bool ShowState {
            get;
            private set;
        }
    }
}
