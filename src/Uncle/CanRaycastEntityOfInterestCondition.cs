/*
 * Valid when the entity's raycaster can see the current entity of interest through the configured
 * layer mask. With no entity of interest the condition is false.
 */
using UnityEngine;
using Nodes = Sticky.Utils.Nodes;
using Sticky.Utils;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class CanRaycastEntityOfInterestCondition : AI.Condition
    {
        [SerializeField]
        private LayerMaskAsset layerMaskAsset;

        private SuspicionController suspicionController;
        private Visuals visuals;

        private Entity cachedEntityOfInterest;
        private Detectable cachedDetectable;

        protected override bool IsValid
        {
            get
            {
                if (this.suspicionController.EntityOfInterest == null)
                {
                    return false;
                }

                // The Detectable is searched for again only when the entity of interest changes,
                // which avoids a hierarchy search on every evaluation.
                if(this.cachedEntityOfInterest != this.suspicionController.EntityOfInterest)
                {
                    this.cachedEntityOfInterest = this.suspicionController.EntityOfInterest;
                    this.cachedDetectable = this.suspicionController.EntityOfInterest.GetComponentInChildren<Detectable>();
                }

                return this.visuals.Raycaster.GetSightDetails(this.cachedDetectable, this.layerMaskAsset).CanSeeDetectable;
            }
        }

        public override void Start()
        {
            this.suspicionController = entity.GetComponentInChildren<SuspicionController>();
            this.visuals = entity.GetComponentInChildren<Visuals>();
        }

        public override string DisplayName()
        {
            // Shows NONE when no layer mask asset is assigned.
            return base.DisplayName() + ": " + (this.layerMaskAsset == null ? "NONE" : this.layerMaskAsset.name);
        }
    }
}
