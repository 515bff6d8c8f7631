/*
 * Turns the entity a little toward a world position on the horizontal plane on each call, so it
 * must be called every frame. FocussingOnPositionEvent is raised on every call while facing within
 * about 11 degrees.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
    public class FocusAction : AIAction
    {
        [SerializeField]
        private float turnSpeed = 1;

        public void Focus(Vector3 worldPosition)
        {
            var tr = this.entity.transform;
            var normalizedDirectionToPosition = Math.FlattenY(worldPosition - tr.position).SafeNormalize(tr.forward);

            // Blends a fraction of the turn per call: turnSpeed 1 at 0.02 s moves 2% of the way.
            var newForward = Vector3.Lerp(tr.forward, normalizedDirectionToPosition, Time.deltaTime * this.turnSpeed);
            tr.forward = newForward;

            var dot = Vector3.Dot(normalizedDirectionToPosition, tr.forward);
            // A dot above 0.98 means within about 11.5 degrees of the target direction.
            if (dot > 0.98f)
            {
                this.entity.Events.Invoke(new FocussingOnPositionEvent(worldPosition));
            }

            Debug.DrawRay(this.entity.transform.position, normalizedDirectionToPosition, Color.cyan);
            Debug.DrawRay(this.entity.transform.position, tr.forward, Color.blue);
        }
    }
}
