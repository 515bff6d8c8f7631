using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// A sound, and how the AI hears it.
    /// </summary>
    public class AudioAsset : ScriptableObject
    {
        public AudioClip clip;

        public float detectableRange = 20f;

        public bool instantAttack;

        public bool ignoreFalloff;

        public bool onlyHeardInRestrictedAreas;
    }
}
