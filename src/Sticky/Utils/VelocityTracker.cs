using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Measures how fast a transform moves, from its position at each Calculate call.
    /// </summary>
    public class VelocityTracker
    {
        private readonly Transform transform;
        private Vector3 lastPosition;

        public Vector3 velocity;

        public VelocityTracker(Transform transform)
        {
            this.transform = transform;
            this.lastPosition = transform.position;
        }

        public void Calculate()
        {
            var position = this.transform.position;
            if (Time.deltaTime > 0f)
            {
                this.velocity = (position - this.lastPosition) / Time.deltaTime;
            }

            this.lastPosition = position;
        }
    }
}
