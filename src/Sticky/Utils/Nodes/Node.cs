namespace Sticky.Utils.Nodes
{
    /// <summary>
    /// A state of a node graph. The machine starts it once, then activates, updates and deactivates it.
    /// </summary>
    [System.Serializable]
    public abstract class Node
    {
        protected Node()
        {
        }

        protected virtual void Start()
        {
        }

        public virtual void Update()
        {
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate()
        {
        }

        public virtual string DisplayName()
        {
            return this.GetType().Name;
        }

        internal void Begin()
        {
            this.Start();
        }

        internal void Activate()
        {
            this.OnActivate();
        }

        internal void Deactivate()
        {
            this.OnDeactivate();
        }
    }
}
