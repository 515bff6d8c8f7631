/*
 * Requests the UI audio service from the locator on activation; the returned instance is
 * discarded.
 */
using Sticky.Utils.Flow;
using Sticky.Utils.Services;

namespace Uncle
{
    public class StartUIAudioAction : FlowAction
    {
        protected override void OnActivate()
        {
            base.OnActivate();
            ServiceLocator.Instance.Get<UIAudioService>();
        }
    }
}
