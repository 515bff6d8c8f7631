/*
 * Relays events from one dispatcher to another through a type mapping. Each event from the source
 * is stored as the latest one. SendEvent looks up that event's type in the filter and dispatches a
 * new instance of the mapped type to the destination. Dispose ends the source subscription.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sticky.Utils.Flow
{
    public class FlowEventRemapper : IDisposable
    {
        public readonly IEventDispatcher SourceDispatcher;
        public readonly IEventDispatcher DestinationDispatcher;

        private IFilter<Type> filter;

        private object lastEvent;

        public FlowEventRemapper(IEventDispatcher from, IEventDispatcher to, IFilter<Type> filter)
        {
            this.SourceDispatcher = from;
            this.DestinationDispatcher = to;

            this.filter = filter;

            SourceDispatcher.SubscribeToAll(ReceiveEvent);
        }

        /// <summary>
        /// Only the latest event is sent, and it stays stored, so calling this again sends the same
        /// mapping again; if the filter maps the type to null, nothing is dispatched.
        /// </summary>
        public void SendEvent()
        {
            if (lastEvent == null)
                return;

            Type destinationType = filter.Map(lastEvent.GetType());
            
            if (destinationType != null)
            {
                DestinationDispatcher.Invoke(destinationType, Reflect.Instantiate(destinationType.ToString()));
            }
        }

        public void Dispose()
        {
            SourceDispatcher.UnsubscribeToAll(ReceiveEvent);
        }

        private void ReceiveEvent(object evt)
        {
            lastEvent = evt;
        }

        public interface IFilter<T> where T : class
        {
            T Map(T source);
        }

        [Serializable]
        public class Filter : IFilter<Type>
        {
            [Serializable]
            public class FilterEntry
            {
                [TypeDropdown(typeof(FlowEvent))]
                public SerializedType from;
                [TypeDropdown(typeof(FlowEvent))]
                public SerializedType to;
            }

            [SerializeField]
            private List<FilterEntry> mapping;

            /// <summary>
            /// Returns the first entry whose from type matches, so among duplicate from entries the
            /// earliest wins; with no match it returns null.
            /// </summary>
            public Type Map(Type source)
            {
                foreach (FilterEntry entry in mapping)
                {
                    if ((Type)entry.from == source)
                        return (Type)entry.to;
                }

                return null;
            }
        }
    }
}
