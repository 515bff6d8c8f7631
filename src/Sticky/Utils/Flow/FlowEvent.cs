/*
 * Empty abstract base for the event types offered in flow type dropdowns.
 */
namespace Sticky.Utils.Flow
{
    public abstract class FlowEvent
    {
        protected FlowEvent() {}
    }
}
