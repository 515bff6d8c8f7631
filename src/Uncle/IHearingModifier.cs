using Sticky.Utils;

namespace Uncle {
    /// <summary>
    /// Weighs how well an AI hears a sound, from 0 (not at all) to 1 (fully).
    /// </summary>
    public interface IHearingModifier {
        float GetValue(AudioAssetStartedEvent e);
    }
}
