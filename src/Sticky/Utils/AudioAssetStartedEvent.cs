/*
 * Sent when AudioPlayer starts a sound: the asset, where it plays, and who caused it.
 * ResponsibleEntity is null when the caller gave none.
 */
using UnityEngine;

namespace Sticky.Utils
{
    public class AudioAssetStartedEvent : IGlobalEvent
    {
        public readonly AudioAsset AudioAsset;
        public readonly Vector3 SourcePosition;
        public readonly Entity ResponsibleEntity;

        public AudioAssetStartedEvent(AudioAsset audioAsset, Vector3 sourcePosition, Entity responsibleEntity)
        {
            this.AudioAsset = audioAsset;
            this.SourcePosition = sourcePosition;
            this.ResponsibleEntity = responsibleEntity;
        }
    }
}
