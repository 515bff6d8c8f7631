/*
 * Implemented by layer parts that need the FlowLayerStack; FlowLayer.Open gives the stack to each
 * of them before the layer runs.
 */
namespace Sticky.Utils.Flow
{
    public interface ILayerStackInteractor
    {
        void RegisterFlowLayerStack(FlowLayerStack flowLayerStack);
    }
}
