/*
 * A Lookup over Detectable components that draws from Detectable.AllDetectables unless another
 * collection is given. It refreshes once on construction, then follows entity enable and disable
 * events: it offers a newly enabled entity's Detectable for addition and removes a disabled
 * entity's one. Dispose drops the event subscriptions before the base cleanup.
 */
using Sticky.Utils;
using System.Collections.Generic;

namespace Uncle {
    public class DetectableLookup : Lookup<Detectable> {
        public DetectableLookup(Lookup<Detectable>.IncludeCondition condition, IEnumerable<Detectable> collection = null) {
            this.condition = condition;
            this.collection = collection ?? Detectable.AllDetectables;
            Refresh();
            GlobalEvents.Subscribe<EntityEnabledEvent>(OnEntityEnabledEvent);
            GlobalEvents.Subscribe<EntityDisabledEvent>(OnEntityDisabledEvent);
        }

        public override void Dispose() {
            GlobalEvents.Unsubscribe<EntityEnabledEvent>(OnEntityEnabledEvent);
            GlobalEvents.Unsubscribe<EntityDisabledEvent>(OnEntityDisabledEvent);
            base.Dispose();
        }

        private void OnEntityEnabledEvent(EntityEnabledEvent evt) {
            // Entities without a Detectable in their hierarchy are ignored.
            var detectable = evt.Entity.GetComponentInChildren<Detectable>();
            if(detectable != null) {
                TryAddLookupObject(detectable);
            }
        }

        private void OnEntityDisabledEvent(EntityDisabledEvent evt) {
            var detectable = evt.Entity.GetComponentInChildren<Detectable>();
            if(detectable != null) {
                RemoveLookupObject(detectable);
            }
        }
    }
}
