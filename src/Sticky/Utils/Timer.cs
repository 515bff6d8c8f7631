/*
 * Records the clock once at construction and derives every property from the time elapsed since,
 * so nothing needs to tick it. Time.time stands still while timeScale is 0, but Time.unscaledTime
 * does not, so a real-time timer keeps counting through a pause.
 */
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Counts down a duration in game time, or in real time when asked; true while it runs.
    /// </summary>
    public class Timer
    {
        private readonly float duration;
        private readonly bool useRealTime;
        private readonly float startTime;

        public Timer(float duration, bool useRealTime = false)
        {
            this.duration = duration;
            this.useRealTime = useRealTime;
            this.startTime = this.Now;
        }

        public float remaining
        {
            get { return Mathf.Max(0f, this.duration - (this.Now - this.startTime)); }
        }

        public float progress
        {
            // A zero or negative duration reports 1 at once instead of dividing by zero;
            // otherwise, for example, a 2 s duration with 0.5 s elapsed gives 0.25.
            get { return this.duration <= 0f ? 1f : Mathf.Clamp01((this.Now - this.startTime) / this.duration); }
        }

        public bool expired
        {
            get { return this.Now - this.startTime >= this.duration; }
        }

        private float Now
        {
            get { return this.useRealTime ? Time.unscaledTime : Time.time; }
        }

        /// <summary>
        /// Makes while(timer) possible: a null timer counts as false, like an expired one.
        /// </summary>
        public static implicit operator bool(Timer timer)
        {
            return timer != null && !timer.expired;
        }
    }
}
