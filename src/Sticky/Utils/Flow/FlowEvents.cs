/*
 * Event types with no data, apart from PopupDataEvent, that mark flow transitions. EventDispatcher
 * routes by exact runtime type, so each class is told apart by its type alone.
 */
namespace Sticky.Utils
{
    public class FlowContinueEvent : Flow.FlowEvent
    {
    }
}

namespace Sticky.Utils.Flow
{
    public class FlowGameOverEvent : FlowEvent
    {
    }

    public class FlowGameCompletedEvent : FlowEvent
    {
    }

    public class FlowOutroEventLMS : FlowEvent
    {
    }

    public class FlowOutroEventPrevention : FlowEvent
    {
    }

    /// <summary>
    /// The positive and negative popup events below derive from FlowEvent directly, not from this
    /// class.
    /// </summary>
    public abstract class FlowPopupEvent : FlowEvent
    {
    }

    public class FlowPopupPositiveEvent : FlowEvent
    {
    }

    public class FlowPopupNegativeEvent : FlowEvent
    {
    }

    /// <summary>
    /// A global event that carries the popup as a SerializedType.
    /// </summary>
    public class PopupDataEvent : IGlobalEvent
    {
        public readonly SerializedType Popup;

        public PopupDataEvent(SerializedType popup)
        {
            this.Popup = popup;
        }
    }
}

namespace Sticky.Utils.Multiplayer.Flow
{
    /// <summary>
    /// Multiplayer flow events, kept in their own namespace but built on the same FlowEvent base.
    /// </summary>
    public class FlowCancelEvent : Sticky.Utils.Flow.FlowEvent
    {
    }

    public class FlowLeftMatchEvent : Sticky.Utils.Flow.FlowEvent
    {
    }

    public class FlowMatchmakingSuccesfullEvent : Sticky.Utils.Flow.FlowEvent
    {
    }

    public class FlowMatchmakingFailedEvent : Sticky.Utils.Flow.FlowEvent
    {
    }
}
