/*
 * Visual modifier that scores a target by raycast visibility. It asks the eye raycaster which of
 * the target's points are visible, and writes the count, the visible fraction and a zero light
 * influence back onto the Detectable. It then maps the average squared distance through a curve.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle {
    public class LineOfSightDetection : MonoBehaviour, IVisualModifier {
        [SerializeField] private AnimationCurve visionCurve;
        [SerializeField] private LayerMaskAsset layerMaskAsset;
        [Range(0f, 1f)]
        [SerializeField] private float output;

        private Entity entity;
        private Visuals visuals;
        private AI.Characteristics characteristics;
        private float viewingRange;

        protected void Awake() {
            entity = GetComponentInParent<Entity>();
            visuals = entity.GetComponentInChildren<Visuals>();
            characteristics = entity.GetComponentInChildren<AI.Characteristics>();
            viewingRange = characteristics.GetFloat("viewingRange");
        }

        public float GetValue(Detectable detectable, Transform eyeTransform) {
            var result = visuals.Raycaster.GetSightDetails(detectable, layerMaskAsset);
            detectable.VisiblePoints = result.VisiblePoints.Count;
            detectable.LightInfluence = 0;
            // For example, 3 visible points out of 4 give a visibility of 0.75.
            detectable.Visibility = (float)detectable.VisiblePoints / detectable.DetectablePoints.Count;

            var visionWeight = Mathf.InverseLerp(0f, viewingRange * viewingRange, result.AverageSquareDistance);
            // No visible points yields 0 regardless of distance; otherwise Lerp clamps the curve
            // value to the range 0 to 1.
            var finalWeight = detectable.VisiblePoints > 0 ? Mathf.Lerp(0f, 1f, visionCurve.Evaluate(visionWeight)) : 0f;

            output = finalWeight;

            return finalWeight;
        }
    }
}
