/*
 * A MonoBehaviour that others reach through its own EventDispatcher and find by serialized tags.
 * Each Entity joins a static list in OnEnable and leaves it in OnDisable, and both changes are
 * announced through GlobalEvents. HasTag is an exact, case-sensitive string match against the tags
 * array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Something in the world that others can talk to through its own event dispatcher, found by its tags.
    /// </summary>
    public class Entity : MonoBehaviour
    {
        /// <summary>
        /// Shared by every Entity; membership means the entity is currently enabled, and the order
        /// is the order in which entities were enabled.
        /// </summary>
        private static readonly List<Entity> allEntities = new List<Entity>();

        [SerializeField]
        private string[] tags = new string[0];

        private readonly EventDispatcher events = new EventDispatcher();

        public static IEnumerable<Entity> AllEntities
        {
            get { return allEntities; }
        }

        public IEventDispatcher Events
        {
            get { return this.events; }
        }

        public bool HasTag(string tag)
        {
            return Array.IndexOf(this.tags, tag) >= 0;
        }

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
            // The entity is added before the event goes out, so EntityEnabledEvent handlers
            // already find it in AllEntities; OnDisable removes it before announcing, so disabled
            // handlers no longer see it.
            allEntities.Add(this);
            GlobalEvents.Invoke(new EntityEnabledEvent(this));
        }

        protected virtual void OnDisable()
        {
            allEntities.Remove(this);
            GlobalEvents.Invoke(new EntityDisabledEvent(this));
        }
    }
}
