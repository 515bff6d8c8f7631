/*
 * Keeps a filtered list of a source collection's items. Refresh rebuilds the list by testing
 * condition on every item, while TryAddLookupObject and RemoveLookupObject edit it one item at a
 * time in between. Subclasses set collection and condition before calling Refresh. Enumerating the
 * lookup walks the filtered list, not the source.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sticky.Utils
{
    /// <summary>
    /// The items of a collection that pass a condition, refreshed on demand. LookupObjects stays the same list, so
    /// lookups can be chained.
    /// </summary>
    public abstract class Lookup<T> : IEnumerable<T>, IDisposable
    {
        public delegate bool IncludeCondition(T item);

        protected IncludeCondition condition;
        protected IEnumerable<T> collection;

        private readonly List<T> lookupObjects = new List<T>();

        public IEnumerable<T> LookupObjects
        {
            get { return this.lookupObjects; }
        }

        protected void Refresh()
        {
            // Clearing first makes items that no longer pass, or that left the collection, drop
            // out. A null collection leaves the list empty.
            this.lookupObjects.Clear();
            if (this.collection != null)
            {
                foreach (var item in this.collection)
                {
                    if (this.condition(item))
                    {
                        this.lookupObjects.Add(item);
                    }
                }
            }
        }

        public bool TryAddLookupObject(T item)
        {
            // Contains prevents duplicates through this path, and condition is applied just as in
            // Refresh. A null condition delegate throws here.
            if (this.lookupObjects.Contains(item) || !this.condition(item))
            {
                return false;
            }

            this.lookupObjects.Add(item);
            return true;
        }

        public bool RemoveLookupObject(T item)
        {
            // Only the filtered list changes. The item stays in collection and comes back on the
            // next Refresh if it still passes.
            return this.lookupObjects.Remove(item);
        }

        public virtual void Dispose()
        {
            this.lookupObjects.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            // List's enumerator throws if the list is changed through these methods during
            // enumeration.
            return this.lookupObjects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
