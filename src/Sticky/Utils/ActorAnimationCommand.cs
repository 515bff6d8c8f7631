/*
 * Starts a clip on every Animation and Animator under AnimatorsParent, inactive children included.
 * Animation components get a cross-fade run later from a coroutine, after an optionally random
 * share of TimeOffset and at a chosen start position; Animators already in the clip's state
 * restart it from the beginning.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Sticky.Utils
{
    [Serializable]
    public class ActorAnimationCommand
    {
        public string ClipName;

        public GameObject AnimatorsParent;

        /// <summary>
        /// This can be used to add a clip to the animation system in case it's not already existing
        /// </summary>
        public AnimationClip Clip;

        /// <summary>
        /// Delay in seconds before the cross-fade; a negative value also moves the clip that far
        /// forward once it starts.
        /// </summary>
        public float TimeOffset;

        public float StartPercentage;

        public bool RandomizeStartPercentage;

        public float blendDuration = 0.3f;

        public bool Randomize = true;

        public void StartActing()
        {
            string clipName = Clip != null ? Clip.name : ClipName;
            var animations = AnimatorsParent.GetComponentsInChildren<Animation>(true);
            for (int i = 0; i < animations.Length; i++)
            {
                // Animation components play when Clip can be added to them or they already have the clip.
                if (Clip != null || animations[i].animation[clipName])
                {
                    PlayAnimation(animations[i]);
                }
            }
            var animators = AnimatorsParent.GetComponentsInChildren<Animator>(true);
            for (int i = 0; i < animators.Length; i++)
            {
                // Only Animators whose layer-0 current state has the clip's name restart, at
                // normalized time 0.
                if (animators[i].GetCurrentAnimatorStateInfo(0).IsName(clipName))
                {
                    animators[i].Play(clipName, 0, 0);
                }
            }
        }

        private void PlayAnimation(Animation animator)
        {
            string clipName = ClipName;
            if (Clip != null)
            {
                PrepareAnimator(animator, Clip);
                clipName = Clip.name;
            }

            float timeOffset = TimeOffset;
            // Randomize picks a delay between 0 and TimeOffset: TimeOffset 2 gives 0 to 2 seconds,
            // TimeOffset -0.5 gives -0.5 to 0.
            if (Randomize)
            {
                timeOffset = UnityEngine.Random.value * TimeOffset;
            }

            CoroutineService.StartCoroutineStatic(StartDelayedAnimation(animator, clipName, timeOffset, StartPercentage, RandomizeStartPercentage), this);
        }

        IEnumerator StartDelayedAnimation(Animation animator, string clipName, float time, float startPercentage, bool randomizedStart)
        {
            Timer t = new Timer(time);
            while (t)
            {
                yield return null;
            }
            animator.CrossFade(clipName, blendDuration);
            AnimationState anis = animator[clipName];
            // A random start overrides StartPercentage.
            if (randomizedStart)
            {
                anis.normalizedTime = UnityEngine.Random.value;
            }
            else
            {
                anis.normalizedTime = startPercentage;
            }
            // A negative delay is added to the playback time: time -0.5 with StartPercentage 0
            // leaves the clip 0.5 seconds in.
            if (time < 0)
            {
                anis.time -= time;
            }
        }

        private void PrepareAnimator(Animation animator, AnimationClip clip)
        {
            // Adds the clip under its own name only when missing, so repeated runs don't add it
            // twice.
            if (animator.GetClip(clip.name) == null)
            {
                animator.AddClip(clip, clip.name);
            }
        }
    }
}
