/*
 * Valid once the detectable of interest has been out of sight longer than a random duration. That
 * duration is drawn once in Start from the lostSightTriggerDuration characteristic. Sight is only
 * checked when the condition is evaluated, which is when lastTimeSeen updates.
 */
using UnityEngine;
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class LostSightForDurationCondition : AI.Condition
    {
        [SerializeField]
        private LayerMaskAsset layerMaskAsset;

        private float randomLostSightTriggerDuration;

        private AI.Characteristics characteristics;
        private SuspicionController suspicionController;
        private Visuals visuals;

        private float lastTimeSeen;

        protected override bool IsValid
        {
            get
            {
                if(this.suspicionController.DetectableOfInterest == null)
                {
                    return false;
                }

                var sightDetails = this.visuals.Raycaster.GetSightDetails(this.suspicionController.DetectableOfInterest, this.layerMaskAsset);
                if (sightDetails.CanSeeDetectable)
                {
                    this.lastTimeSeen = Time.time;
                }

                // Last seen at 10 with a duration of 2 means valid after 12. lastTimeSeen starts
                // at 0, so a target that was never seen is valid once the game time passes the
                // duration.
                return Time.time > this.lastTimeSeen + this.randomLostSightTriggerDuration;
            }
        }

        public override void Start()
        {
            base.Start();
            this.characteristics = entity.GetComponentInChildren<AI.Characteristics>();

            var range = this.characteristics.GetVector2("lostSightTriggerDuration");
            // x is used as the lower bound and y as the upper bound.
            this.randomLostSightTriggerDuration = Random.Range(range.x, range.y);

            this.suspicionController = entity.GetComponentInChildren<SuspicionController>();
            this.visuals = entity.GetComponentInChildren<Visuals>();
        }
    }
}
