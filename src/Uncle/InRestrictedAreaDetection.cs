/*
 * Hearing modifier that mutes sounds flagged as heard only in restricted areas, returning 0 unless
 * their source lies in one; all other sounds pass with 1.
 */
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle {
    public class InRestrictedAreaDetection : MonoBehaviour, IHearingModifier {
        public float GetValue(AudioAssetStartedEvent e) {

            if(!e.AudioAsset.onlyHeardInRestrictedAreas) {
                return 1f;
            }

            var area = ServiceLocator.Instance.Get<GameplayAreaService<RestrictedArea>>().GetArea(e.SourcePosition);

            return area == null ? 0f : 1f;
        }
    }
}
