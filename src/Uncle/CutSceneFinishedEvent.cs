using Sticky.Utils;

namespace Uncle {

    /// <summary>
    /// Raised when the cutscene is finished after it has been triggered.
    /// </summary>
    public class CutSceneFinishedEvent : IGlobalEvent {

    }
}
