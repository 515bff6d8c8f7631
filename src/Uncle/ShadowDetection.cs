/*
 * Visual modifier that returns 1 for every target without reading either argument, and copies that
 * value into the serialized output field.
 */
using UnityEngine;

namespace Uncle {
    public class ShadowDetection : MonoBehaviour, IVisualModifier {
        private const float SHADOW_CUTTOFF_VALUE = 0.03f;

        [SerializeField] private Texture2D lightMap;
        [SerializeField] private float lightMapSize;
        [Range(0f, 1f)]
        [SerializeField] private float output;

        public float GetValue(Detectable detectable, Transform eyePosition) {
            float resultingLight = 1f;

            output = resultingLight;
            return resultingLight;
        }
    }
}
