/*
 * A NodesMachine that forms one screen of the flow. FlowLayerStack calls Open with itself and the
 * shared channel, and Open passes them to every part that asks before running the machine.
 * SetInteractive then switches every IInteractive part as the layer gains or loses the top of the
 * stack.
 */
using System.Collections.Generic;
using System.Linq;
using Sticky.Utils.Nodes;
using UnityEngine;

namespace Sticky.Utils.Flow
{
    /// <summary>
    /// A screen of the game flow: its parts get the stack's channel and the stack, and are interactive while
    /// the layer is on top.
    /// </summary>
    public class FlowLayer : NodesMachine
    {
        /// <summary>
        /// Joins Parts, the actions of every FlowState node, and all MonoBehaviours on the layer
        /// and under it, inactive ones included. It is rebuilt on each access, and an object found
        /// in more than one source appears more than once, so it is registered or switched more
        /// than once.
        /// </summary>
        private IEnumerable<object> AllParts
        {
            get
            {
                return this.Parts
                    .Concat(this.nodesInstance.nodes.OfType<FlowState>().SelectMany(state => state.actions).Cast<object>())
                    .Concat(this.GetComponentsInChildren<MonoBehaviour>(true).Cast<object>());
            }
        }

        internal void Open(FlowLayerStack stack, IEventDispatcher communicationChannel)
        {
            // Channel and stack are handed out before Run, so FlowAction parts get OnInitialize
            // before the machine starts.
            foreach (var part in this.AllParts)
            {
                var communicant = part as ICommunicant;
                if (communicant != null)
                {
                    communicant.RegisterCommunicationChannel(communicationChannel);
                }

                // A part can be both a communicant and an interactor, so both checks are made for
                // each part.
                var interactor = part as ILayerStackInteractor;
                if (interactor != null)
                {
                    interactor.RegisterFlowLayerStack(stack);
                }
            }

            this.Run();
        }

        internal void SetInteractive(bool interactive)
        {
            // Only parts that implement IInteractive are switched; the others are left as they
            // are.
            foreach (var part in this.AllParts.OfType<IInteractive>())
            {
                if (interactive)
                {
                    part.EnableInteraction();
                }
                else
                {
                    part.DisableInteraction();
                }
            }
        }
    }
}
