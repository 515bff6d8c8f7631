/*
 * Asks the service locator for the LocalizationService when its flow state activates; the result
 * is discarded.
 */
using Sticky.Utils.Flow;
using Sticky.Utils.Services;

namespace Uncle
{
    public class StartLocalizationAction : FlowAction
    {
        protected override void OnActivate()
        {
            base.OnActivate();
            ServiceLocator.Instance.Get<LocalizationService>();
        }
    }
}
