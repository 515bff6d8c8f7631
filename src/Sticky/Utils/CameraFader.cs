/*
 * Draws a full-screen colour overlay with one lazily made fader per Type. Fade finds or creates
 * that fader, stops its running fade and starts a coroutine that lerps the colour from its present
 * value to the target. OnGUI paints the colour whenever it is not fully transparent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// A colour drawn over the whole screen, one per fader type. Fade returns the running fade, to yield on.
    /// </summary>
    public class CameraFader : MonoBehaviour
    {
        public enum Type
        {
            Game
        }

        /// <summary>
        /// A static map, so every caller that passes the same Type shares one fader.
        /// </summary>
        private static readonly Dictionary<Type, CameraFader> faders = new Dictionary<Type, CameraFader>();

        private Color color = Color.clear;

        public Color Color
        {
            get { return this.color; }
        }

        public static Coroutine Fade(Type type, Color color, float duration)
        {
            return Get(type).StartFade(color, duration);
        }

        /// <summary>
        /// Changes only the alpha and keeps the current RGB. For example, fading a black overlay to
        /// 0 clears it while it stays black.
        /// </summary>
        public static Coroutine Fade(Type type, float alpha, float duration)
        {
            var fader = Get(type);
            var color = fader.color;
            color.a = alpha;
            return fader.StartFade(color, duration);
        }

        private static CameraFader Get(Type type)
        {
            CameraFader fader;
            // Destroyed Unity objects compare equal to null, so a fader destroyed elsewhere is
            // replaced instead of reused.
            if (!faders.TryGetValue(type, out fader) || fader == null)
            {
                var gameObject = new GameObject("CameraFader " + type);
                // The fader's object survives level loads, which lets a fade span a scene change.
                DontDestroyOnLoad(gameObject);
                fader = gameObject.AddComponent<CameraFader>();
                faders[type] = fader;
            }

            return fader;
        }

        private Coroutine StartFade(Color target, float duration)
        {
            // Stopping the old fade first means the new one starts from the colour the old fade
            // had reached.
            this.StopAllCoroutines();
            return this.StartCoroutine(this.DoFade(this.color, target, duration));
        }

        private IEnumerator DoFade(Color from, Color to, float duration)
        {
            var timer = new Timer(duration, true);
            while (timer)
            {
                this.color = Color.Lerp(from, to, timer.progress);
                yield return null;
            }

            // Setting the target after the loop ensures the fade ends exactly on it, whatever the
            // last frame's progress was.
            this.color = to;
        }

        protected void OnGUI()
        {
            // A fully transparent overlay is not drawn at all.
            if (this.color.a > 0f)
            {
                // GUI.color tints the white texture, so the overlay shows this exact colour and
                // alpha.
                GUI.color = this.color;
                GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), Texture2D.whiteTexture);
            }
        }
    }
}
