/*
 * Plays Asset through AudioPlayer, at Location's position when one is set and without a position
 * otherwise.
 */
using UnityEngine;
using System;

namespace Sticky.Utils
{
    /// <summary>
    /// A wrapping class so that we can make an array of the type.
    /// </summary>
    [Serializable]
    public class AudioCommand
    {
        public AudioAsset Asset;

        public Transform Location;

        public void Blast()
        {
            if (Location != null)
            {
                AudioPlayer.Blast(Asset, Location.position);
            }
            else
            {
                AudioPlayer.Blast(Asset);
            }
        }
    }
}
