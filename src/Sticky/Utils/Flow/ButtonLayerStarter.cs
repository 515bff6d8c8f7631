/*
 * Pushes popupLayer onto the stack it was given through RegisterFlowLayerStack whenever the Button
 * on the same object is clicked. The click listener is added in OnEnable and removed in OnDisable,
 * so a disabled object ignores clicks. When this component is inside a layer, FlowLayer.Open hands
 * it the stack.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sticky.Utils.Flow
{
    /// <summary>
    /// A button that pushes a layer on the flow when it is clicked.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonLayerStarter : MonoBehaviour, ILayerStackInteractor
    {
        [SerializeField]
        protected FlowLayer popupLayer;

        protected FlowLayerStack flowLayerStack;

        public void RegisterFlowLayerStack(FlowLayerStack flowLayerStack)
        {
            this.flowLayerStack = flowLayerStack;
        }

        protected virtual void OnEnable()
        {
            this.GetComponent<Button>().onClick.AddListener(this.OnClick);
        }

        protected virtual void OnDisable()
        {
            this.GetComponent<Button>().onClick.RemoveListener(this.OnClick);
        }

        protected virtual void OnClick()
        {
            // The stack must be registered before the first click; each click pushes a new
            // instance, so two clicks stack two copies.
            this.flowLayerStack.PushLayer(this.popupLayer);
        }
    }
}
