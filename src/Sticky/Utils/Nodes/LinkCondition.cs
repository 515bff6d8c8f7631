using UnityEngine;

namespace Sticky.Utils.Nodes
{
    /// <summary>
    /// A condition on a link between two nodes: the link is taken once all its conditions are valid.
    /// </summary>
    [System.Serializable]
    public abstract class LinkCondition
    {
        [SerializeField]
        protected bool negate;

        protected LinkCondition()
        {
        }

        protected abstract bool IsValid { get; }

        internal bool Passes
        {
            get { return this.IsValid != this.negate; }
        }

        public virtual void Start()
        {
        }

        public virtual void OnLinkUsed()
        {
        }

        public virtual void NodeBecameActive()
        {
        }

        public virtual void NodeBecameInactive()
        {
        }

        public virtual string DisplayName()
        {
            return this.GetType().Name;
        }
    }
}
