/*
 * Holds pairs of flow layers and keys, an interaction flag, and the flow layer stack handed over
 * by RegisterFlowLayerStack.
 */
using Sticky.Utils.Flow;
using UnityEngine;

namespace Uncle
{
	public class DebugPushFlowLayerOnKeyPress : MonoBehaviour, IInteractive, ILayerStackInteractor
 	{
 		[SerializeField]
 		private LayerKeyCodeGroup[] layers;

		protected FlowLayerStack flowLayerStack;

		public bool IsInteractive { get; private set; }

		public virtual void RegisterFlowLayerStack(FlowLayerStack flowLayerStack)
		{
			this.flowLayerStack = flowLayerStack;
		}

		public void EnableInteraction()
		{
			IsInteractive = true;
		}


		public void DisableInteraction()
		{
			IsInteractive = false;
		}

		/// <summary>
		/// Serializable so the layer and key pairs can be set in the Unity inspector.
		/// </summary>
		[System.Serializable]
		struct LayerKeyCodeGroup
		{
			public FlowLayer Layer;
			public KeyCode Key;
		}
	}
}
