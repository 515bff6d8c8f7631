/*
 * Defines event payloads for AI state changes and spawns as IGlobalEvent classes. Each class only
 * carries the references handed to its constructor, in readonly fields. Listeners therefore tell
 * the kind of moment apart by the event's type, not by a field. AIAllPassiveEvent carries nothing
 * at all.
 */
using Sticky.Utils;

namespace Uncle {
    /// <summary>
    /// Aggressor is the entity that turned hostile, and Target is the entity it turned toward.
    /// </summary>
    public class AIAggressiveEvent : IGlobalEvent {
        public readonly Entity Aggressor;
        public readonly Entity Target;

        public AIAggressiveEvent(Entity aggressor, Entity target) {
            Aggressor = aggressor;
            Target = target;
        }
    }

    /// <summary>
    /// Uses the same two roles as AIAggressiveEvent, raised for the start of weapon use.
    /// </summary>
    public class AIStartUseWeapon : IGlobalEvent {
        public readonly Entity Aggressor;
        public readonly Entity Target;

        public AIStartUseWeapon(Entity aggressor, Entity target) {
            Aggressor = aggressor;
            Target = target;
        }
    }

    public class AIArrivedAtCheckLocationEvent : IGlobalEvent {
        public readonly Entity Entity;

        public AIArrivedAtCheckLocationEvent(Entity entity) {
            Entity = entity;
        }
    }

    public class AIStartInspectingEvent : IGlobalEvent {
        public readonly Entity Entity;

        public AIStartInspectingEvent(Entity entity) {
            Entity = entity;
        }
    }

    public class AIStopInspectingEvent : IGlobalEvent {
        public readonly Entity Entity;

        public AIStopInspectingEvent(Entity entity) {
            Entity = entity;
        }
    }

    public class AIAllPassiveEvent : IGlobalEvent { }

    /// <summary>
    /// WasAggressive is copied at construction, so it holds the value from when the event was made,
    /// not from when a listener handles it.
    /// </summary>
    public class AINoticedDetectableEvent : IGlobalEvent {
        public readonly Entity Owner;
        public readonly Detectable Detectable;
        public readonly bool WasAggressive;

        public AINoticedDetectableEvent(Entity owner, Detectable detectable, bool wasAggressive) {
            Owner = owner;
            Detectable = detectable;
            WasAggressive = wasAggressive;
        }
    }

    public class LastManStandingSpawnedEvent : IGlobalEvent {
        public readonly Entity Offender;
        public readonly Entity Victim;

        public LastManStandingSpawnedEvent(Entity offender, Entity victim) {
            Offender = offender;
            Victim = victim;
        }
    }
}
