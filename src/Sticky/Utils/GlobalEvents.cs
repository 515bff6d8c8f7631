/*
 * One static EventDispatcher for app-wide events such as EntityEnabledEvent. Only typed subscribe,
 * unsubscribe and invoke are exposed, so there are no catch-all handlers here. Handlers stay
 * registered until they are unsubscribed.
 */
using System;

namespace Sticky.Utils
{
    public static class GlobalEvents
    {
        private static EventDispatcher dispatcher = new EventDispatcher();

        public static void Subscribe<T>(Action<T> handler)
        {
            dispatcher.Subscribe(handler);
        }

        public static void Subscribe<T>(Action<T> handler, bool once)
        {
            dispatcher.Subscribe(handler, once);
        }

        public static void Unsubscribe<T>(Action<T> handler)
        {
            dispatcher.Unsubscribe(handler);
        }

        public static void Invoke<T>(T evt)
        {
            dispatcher.Invoke(evt);
        }
    }
}
