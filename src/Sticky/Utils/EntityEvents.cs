/*
 * Global events carrying the Entity that was just enabled or disabled; Entity raises them after
 * updating its AllEntities list.
 */
namespace Sticky.Utils
{
    public class EntityEnabledEvent : IGlobalEvent
    {
        public readonly Entity Entity;

        public EntityEnabledEvent(Entity entity)
        {
            this.Entity = entity;
        }
    }

    public class EntityDisabledEvent : IGlobalEvent
    {
        public readonly Entity Entity;

        public EntityDisabledEvent(Entity entity)
        {
            this.Entity = entity;
        }
    }
}
