using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Lets an object's colliders be sent events: they go to the dispatcher of the entity the object belongs to.
    /// </summary>
    public class EventComponent : MonoBehaviour
    {
        private Entity entity;

        protected void Awake()
        {
            this.entity = GetComponentInParent<Entity>();
        }

        public void Invoke<T>(T evt)
        {
            this.entity.Events.Invoke(evt);
        }
    }
}
