/*
 * A contract for objects that are given an event dispatcher to communicate through.
 */
namespace Sticky.Utils
{
    public interface ICommunicant
    {
        void RegisterCommunicationChannel(IEventDispatcher communicationChannel);
    }
}
