/*
 * Keeps the live layer instances in push order; only the top one is made interactive. PushLayer
 * makes the current top non-interactive, instantiates the given layer under this transform, opens
 * it with the shared channel and makes it interactive. PopLayer destroys the top and gives
 * interaction back to the layer beneath it. The start layer, if set, is pushed in Start.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sticky.Utils.Flow
{
    /// <summary>
    /// The layers of the game flow, from the first screen up; only the top one is interactive. All layers talk
    /// over one communication channel.
    /// </summary>
    public class FlowLayerStack : MonoBehaviour
    {
        [SerializeField]
        private FlowLayer startLayer;

        private readonly List<FlowLayer> layers = new List<FlowLayer>();
        /// <summary>
        /// One dispatcher shared by all layers, so an event raised in one layer reaches handlers
        /// registered by another.
        /// </summary>
        private readonly EventDispatcher communicationChannel = new EventDispatcher();

        protected void Start()
        {
            if (this.startLayer != null)
            {
                this.PushLayer(this.startLayer);
            }
        }

        public FlowLayer Peek()
        {
            return this.layers.Count > 0 ? this.layers[this.layers.Count - 1] : null;
        }

        public void PushLayer(FlowLayer layer)
        {
            var top = this.Peek();
            if (top != null)
            {
                top.SetInteractive(false);
            }

            // Pushes a copy, never the argument itself, so pushing the same prefab twice gives two
            // independent instances.
            var instance = Instantiate(layer);
            instance.transform.SetParent(this.transform);
            this.layers.Add(instance);

            instance.Open(this, this.communicationChannel);
            instance.SetInteractive(true);
        }

        public void PopLayer()
        {
            var top = this.Peek();
            if (top == null)
            {
                return;
            }

            // The layer leaves the list and stops interaction before Destroy, which Unity defers
            // to the end of the frame; popping an empty stack does nothing.
            this.layers.Remove(top);
            top.SetInteractive(false);
            Destroy(top.gameObject);

            var next = this.Peek();
            if (next != null)
            {
                next.SetInteractive(true);
            }
        }
    }
}
