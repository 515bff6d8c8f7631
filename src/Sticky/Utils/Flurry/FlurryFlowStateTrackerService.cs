/*
 * A runnable service that, between Start and Stop, logs an analytics event for each globally
 * raised FlowStateBecameActiveEvent, naming the state by its DisplayName. The analytics service is
 * fetched from ServiceLocator in Start, so it has to be registered there by then.
 */
using Sticky.Utils.Flow;
using Sticky.Utils.Services;

namespace Sticky.Utils.Flurry
{
    /// <summary>
    /// Reports each flow state the player reaches to the analytics.
    /// </summary>
    public class FlurryFlowStateTrackerService : BasicRunnableService
    {
        private FlurryAnalyticsService analytics;

        public override void Start()
        {
            base.Start();
            this.analytics = ServiceLocator.Instance.Get<FlurryAnalyticsService>();
            GlobalEvents.Subscribe<FlowStateBecameActiveEvent>(this.OnFlowStateBecameActive);
        }

        public override void Stop()
        {
            base.Stop();
            // Passing the same method group unsubscribes, because delegates with the same target
            // and method compare equal.
            GlobalEvents.Unsubscribe<FlowStateBecameActiveEvent>(this.OnFlowStateBecameActive);
        }

        private void OnFlowStateBecameActive(FlowStateBecameActiveEvent evt)
        {
            this.analytics.LogEvent("Flow state: " + evt.State.DisplayName(), false);
        }
    }
}
