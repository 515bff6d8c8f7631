using UnityEngine;

namespace Uncle {
    /// <summary>
    /// Weighs how well an AI's eye sees a detectable, from 0 (not at all) to 1 (fully).
    /// </summary>
    public interface IVisualModifier {
        float GetValue(Detectable detectable, Transform eyePosition);
    }
}
