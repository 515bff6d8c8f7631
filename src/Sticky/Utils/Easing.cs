namespace Sticky.Utils
{
    public static class Easing
    {
        /// <summary>
        /// From at t = 0 to to at t = 1, fast at first and slowing down.
        /// </summary>
        public static float EaseOutQuad(float from, float to, float t)
        {
            return from + (to - from) * t * (2f - t);
        }
    }
}
