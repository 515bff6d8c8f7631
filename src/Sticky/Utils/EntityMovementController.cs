/*
 * Base for components that move an Entity's body and also act as members of a flock through
 * IFlockMember. Awake finds the owning Entity on this object or a parent, then the first Animator
 * under that Entity. Subclasses decide how a displacement moves the body.
 */
using Uncle;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Moves an entity's body; the entity's animator drives it.
    /// </summary>
    public abstract class EntityMovementController : MonoBehaviour, IFlockMember
    {
        protected Animator animator;

        public Entity Owner { get; private set; }

        public abstract float influenceRange { get; }

        public abstract bool canBePushed { get; }

        protected virtual void Awake()
        {
            // An Entity on this object or a parent is required; without one, Owner is null and the
            // next line throws.
            this.Owner = GetComponentInParent<Entity>();
            this.animator = this.Owner.GetComponentInChildren<Animator>();
        }

        public abstract void ApplyDisplacement(Vector3 displacement);

        /// <summary>
        /// A queue force is passed through unscaled as a displacement.
        /// </summary>
        public void ApplyQueueForce(Vector3 force)
        {
            this.ApplyDisplacement(force);
        }
    }
}
