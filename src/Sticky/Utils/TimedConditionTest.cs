using System;

namespace Sticky.Utils
{
    /// <summary>
    /// Calls onElapsed once the condition has held at every Update for the whole duration, then starts over.
    /// </summary>
    public class TimedConditionTest
    {
        private readonly Func<bool> condition;
        private readonly float duration;
        private readonly Action onElapsed;
        private Timer timer;

        public TimedConditionTest(Func<bool> condition, float duration, Action onElapsed)
        {
            this.condition = condition;
            this.duration = duration;
            this.onElapsed = onElapsed;
        }

        public void Update()
        {
            if (!this.condition())
            {
                this.timer = null;
            }
            else if (this.timer == null)
            {
                this.timer = new Timer(this.duration);
            }
            else if (this.timer.expired)
            {
                this.timer = null;
                this.onElapsed();
            }
        }
    }
}
