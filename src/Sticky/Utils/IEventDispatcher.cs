/*
 * Declares an event hub with typed subscribe and unsubscribe, subscriptions to one type or to
 * every event, and invoking by generic or runtime type.
 */
using System;

namespace Sticky.Utils
{
    public interface IEventDispatcher
    {
        void Subscribe<T>(Action<T> handler);
        void Unsubscribe<T>(Action<T> handler);
        void SubscribeToType(Type type, Action handler);
        void SubscribeToAll(Action<object> handler);
        void UnsubscribeToAll(Action<object> handler);
        void Invoke<T>(T evt);
        void Invoke(Type type, object evt);
    }
}
