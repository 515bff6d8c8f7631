/*
 * Routes each event by its exact runtime type to the handler list for that type, then to every
 * catch-all handler. Handlers are stored by type in a dictionary of delegate lists; Invoke calls
 * each list in subscription order from a snapshot. Handlers flagged as once are removed both from
 * that flag set and from their list just before they are called.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Sticky.Utils
{
    /// <summary>
    /// Hands each event to the handlers of its type, then to those that listen to every event.
    /// </summary>
    public class EventDispatcher : IEventDispatcher
    {
        /// <summary>
        /// Keys are exact types, so a handler for a base class or interface never receives events
        /// of derived types. A list can hold Action&lt;T&gt; delegates and plain Action delegates.
        /// </summary>
        private readonly Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();
        private readonly List<Action<object>> allHandlers = new List<Action<object>>();
        private readonly HashSet<Delegate> onceHandlers = new HashSet<Delegate>();

        public void Subscribe<T>(Action<T> handler)
        {
            this.Add(typeof(T), handler);
        }

        /// <summary>
        /// Subscribing the same handler twice adds it twice, so it then runs twice for each event.
        /// </summary>
        public void Subscribe<T>(Action<T> handler, bool once)
        {
            this.Add(typeof(T), handler);
            if (once)
            {
                this.onceHandlers.Add(handler);
            }
        }

        /// <summary>
        /// Removes one matching entry from the typed list only; an unknown type is ignored, and
        /// catch-all handlers are not affected.
        /// </summary>
        public void Unsubscribe<T>(Action<T> handler)
        {
            List<Delegate> list;
            if (this.handlers.TryGetValue(typeof(T), out list))
            {
                list.Remove(handler);
            }
        }

        /// <summary>
        /// A plain Action is called with no argument whenever an event of exactly that type is
        /// invoked.
        /// </summary>
        public void SubscribeToType(Type type, Action handler)
        {
            this.Add(type, handler);
        }

        public void SubscribeToAll(Action<object> handler)
        {
            this.allHandlers.Add(handler);
        }

        public void UnsubscribeToAll(Action<object> handler)
        {
            this.allHandlers.Remove(handler);
        }

        public void Invoke<T>(T evt)
        {
            // Uses the runtime type, so Invoke<Base>(derived) reaches only the handlers for the
            // derived type; a null evt throws here.
            this.Invoke(evt.GetType(), evt);
        }

        public void Invoke(Type type, object evt)
        {
            List<Delegate> list;
            if (this.handlers.TryGetValue(type, out list))
            {
                // Iterates a snapshot, so handlers can subscribe or unsubscribe during dispatch;
                // one removed during dispatch still receives the current event.
                foreach (var handler in list.ToArray())
                {
                    // The once-handler is removed before it is called, so a nested Invoke from
                    // inside it does not call it again.
                    if (this.onceHandlers.Remove(handler))
                    {
                        list.Remove(handler);
                    }

                    var action = handler as Action;
                    if (action != null)
                    {
                        action();
                        continue;
                    }

                    try
                    {
                        // DynamicInvoke passes evt as the single argument and wraps any exception
                        // the handler throws in TargetInvocationException.
                        handler.DynamicInvoke(evt);
                    }
                    catch (TargetInvocationException e)
                    {
                        // Rethrows the handler's own exception with its original stack trace; the
                        // remaining typed handlers and all catch-all handlers are skipped for this
                        // event.
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }

            // Catch-all handlers run after the typed ones for every event, even when no typed list
            // exists for the type.
            foreach (var handler in this.allHandlers.ToArray())
            {
                handler(evt);
            }
        }

        private void Add(Type type, Delegate handler)
        {
            List<Delegate> list;
            if (!this.handlers.TryGetValue(type, out list))
            {
                list = new List<Delegate>();
                this.handlers[type] = list;
            }

            list.Add(handler);
        }
    }
}
