using Sticky.Utils.Nodes;

namespace Sticky.Utils.Flow
{
    /// <summary>
    /// Work that a flow state does while it is active.
    /// </summary>
    [System.Serializable]
    [Classification("FLOW")]
    public abstract class FlowAction : Node, ICommunicant
    {
        public void RegisterCommunicationChannel(IEventDispatcher communicationChannel)
        {
            this.OnInitialize(communicationChannel);
        }

        protected virtual void OnInitialize(IEventDispatcher communicationChannel)
        {
        }
    }
}
