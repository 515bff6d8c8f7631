/*
 * A marker interface with no members, used by event types.
 */
namespace Sticky.Utils
{
    public interface IGlobalEvent
    {
    }
}
