using System;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// A cutscene cue's fade: to color (its alpha included) over duration seconds.
    /// </summary>
    [Serializable]
    public class CameraFaderCommand
    {
        public bool enabled;

        public CameraFader.Type type;

        public Color color = Color.black;

        public float duration = 1f;

        public void Execute()
        {
            CameraFader.Fade(this.type, this.color, this.duration);
        }
    }
}
