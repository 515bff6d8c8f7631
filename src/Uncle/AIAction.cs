/*
 * Base for AI actions; Awake caches the Entity on this object or its nearest parent.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
    public abstract class AIAction : MonoBehaviour
    {
        protected Entity entity;

        protected virtual void Awake()
        {
            this.entity = GetComponentInParent<Entity>();
        }
    }
}
