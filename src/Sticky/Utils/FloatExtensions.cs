namespace Sticky.Utils
{
    public static class FloatExtensions
    {
        /// <summary>
        /// Brings value into [min, max) by whole periods: 190f.Wrap(-180f, 180f) is -170.
        /// </summary>
        public static float Wrap(this float value, float min, float max)
        {
            float range = max - min;
            float wrapped = (value - min) % range;
            return (wrapped < 0f ? wrapped + range : wrapped) + min;
        }
    }
}
