/*
 * Start launches a coroutine that sorts the groups by StartTime, initializes all of their actors
 * and raises OnStartEvent. Each frame it activates every group whose start time has passed,
 * turning off the previous one, until duration seconds of game time have elapsed. It then turns
 * off the last active group, disposes every group and raises OnStopEvent.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Plays its queued actor groups from Start: each group is active from its StartTime until the next
    /// group's, the last one until the cutscene has run for duration seconds; then the groups are disposed.
    /// </summary>
    public class GenericCutscene : MonoBehaviour
    {
        [SerializeField]
        private float duration = 5f;

        [SerializeField]
        private CutsceneQueuedActorGroup[] groups = new CutsceneQueuedActorGroup[0];

        public event Action OnStartEvent;

        public event Action OnStopEvent;

        protected void Start()
        {
            this.StartCoroutine(this.Play());
        }

        private IEnumerator Play()
        {
            // OrderBy is stable, so groups with equal StartTime keep their inspector order; the
            // later one then ends up active.
            var queue = this.groups.OrderBy(group => group.StartTime).ToArray();
            foreach (var group in queue)
            {
                group.InitActors();
            }

            if (this.OnStartEvent != null)
            {
                this.OnStartEvent();
            }

            // Time.time is scaled game time, so a time scale of 0 pauses the cutscene.
            float startTime = Time.time;
            int next = 0;
            CutsceneQueuedActorGroup active = null;
            while (true)
            {
                float elapsed = Time.time - startTime;
                // The inner loop can start several groups in one long frame; only the last stays
                // active. A group with StartTime 0 or less starts on the first frame, while one
                // starting after duration never starts.
                while (next < queue.Length && queue[next].StartTime <= elapsed)
                {
                    if (active != null)
                    {
                        active.SetActorsActive(false);
                    }

                    active = queue[next++];
                    active.SetActorsActive(true);
                }

                // Checked after activation, so a group starting exactly at duration is turned on
                // and then off at once, and a duration of 0 ends on the first frame without
                // yielding.
                if (elapsed >= this.duration)
                {
                    break;
                }

                yield return null;
            }

            if (active != null)
            {
                active.SetActorsActive(false);
            }

            // Every group is disposed, including groups that never became active.
            foreach (var group in queue)
            {
                group.Dispose();
            }

            if (this.OnStopEvent != null)
            {
                this.OnStopEvent();
            }
        }
    }
}
