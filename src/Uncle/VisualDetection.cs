/*
 * Plain helper that tests whether a Detectable falls inside an eye's viewing range and horizontal
 * viewing angle, both read from characteristics on each call.
 */
using Sticky.Utils.Swizzle;
using UnityEngine;

namespace Uncle {
    public class VisualDetection {
        private AI.Characteristics characteristics;

        public VisualDetection(AI.Characteristics characteristics) {
            this.characteristics = characteristics;
        }

        public bool IsVisible(Detectable detectable, Transform eyePosition) {
            var delta = detectable.Entity.transform.position - eyePosition.position;
            var viewingAngle = characteristics.GetFloat("viewingAngle");
            var viewingRange = characteristics.GetFloat("viewingRange");

            var distance = Vector3.SqrMagnitude(delta);
            if(distance > viewingRange * viewingRange) {
                return false;
            }

            // Passing the range check sets Range to the distance fraction and zeroes Visibility
            // and LightInfluence, even if the angle test then fails; for a 90 degree view the
            // angle must be under 45 degrees.
            var angle = Vector3.Angle(delta.x0z().normalized, eyePosition.up.x0z().normalized);
            detectable.Range = Mathf.Sqrt(distance) / viewingRange;
            detectable.Visibility = 0;
            detectable.LightInfluence = 0;

            return Mathf.Abs(angle) < viewingAngle / 2f;
        }
    }
}
