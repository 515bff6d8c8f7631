/*
 * Shares one lazily built white 1x1 texture among all callers.
 */
using UnityEngine;

namespace Sticky.Utils
{
    public static class Imaging
    {
        private static Texture2D _blankTexture;

        /// <summary>
        /// A 1x1 white texture, made on first use.
        /// </summary>
        public static Texture2D blankTexture
        {
            get
            {
                // This is Unity's null check, so a texture that was destroyed elsewhere also
                // counts as null and is rebuilt on the next access.
                if (_blankTexture == null)
                {
                    _blankTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                    _blankTexture.SetPixel(0, 0, Color.white);
                    // Apply uploads the pixel set above, so without it the texture would not show
                    // white.
                    _blankTexture.Apply();
                }
                return _blankTexture;
            }
        }
    }
}
