using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Plays sounds once and tells everyone listening (the AI hears them through AudioAssetStartedEvent).
    /// </summary>
    public static class AudioPlayer
    {
        /// <summary>
        /// A sound without a place is played at the main camera.
        /// </summary>
        public static void Blast(AudioAsset asset)
        {
            var camera = Camera.main;
            Blast(asset, camera != null ? camera.transform.position : Vector3.zero);
        }

        public static void Blast(AudioAsset asset, Vector3 position, Entity responsibleEntity = null)
        {
            if (asset.clip != null)
            {
                AudioSource.PlayClipAtPoint(asset.clip, position);
            }

            GlobalEvents.Invoke(new AudioAssetStartedEvent(asset, position, responsibleEntity));
        }
    }
}
