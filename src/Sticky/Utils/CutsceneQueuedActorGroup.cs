/*
 * Describes one cue of a cutscene: objects to show and hide, particle systems to start and stop,
 * animations, sounds, a camera cross-fade, a fade and custom commands. SetActorsActive(true) fires
 * all of them in a fixed order, while SetActorsActive(false) only switches objects off, stops
 * particles and reverts custom commands; animations, camera, fader and audio act on enable alone.
 * InitActors puts every listed object in an active state beforehand, and Dispose unregisters the
 * camera behaviour from the tagged camera layer. Every array field must be non-null.
 */
using UnityEngine;
using System;

namespace Sticky.Utils
{
    [Serializable]
    public class CutsceneQueuedActorGroup : IDisposable
    {
        public string name;

        public float StartTime;

        /// <summary>
        /// Entries must be non-null; unlike the particle arrays, no entry is checked here.
        /// </summary>
        public GameObject[] ShowObjects;

        public GameObject[] HideObjects;

        public ParticleSystem[] StartParticleSystems;

        public ParticleSystem[] StopParticleSystems;

        public ActorAnimationCommand[] AnimationCommands;

        public AudioCommand[] AudioCommands;

        /// <summary>
        /// Applied only when use is set, through the layer found by the "CameraSystem" tag.
        /// </summary>
        public CameraCommand CameraBehaviourCommand = new CameraCommand();

        public CameraFaderCommand CameraFaderCommand = new CameraFaderCommand();

        /// <summary>
        /// Each entry gets Execute on enable and Revert on disable, in array order.
        /// </summary>
        public CutsceneCommand[] CustomCommands = new CutsceneCommand[0];

        #region Helper classes

        [Serializable]
        public class CameraCommand
        {
            public bool use;

            public CameraBehaviour cameraBehaviour;

            public float transitionDuration = 0.3f;
        }

        #endregion

        /// <summary>
        /// ShowObjects and HideObjects both end up active, since EnableGameObjects(true)
        /// deactivates HideObjects and the loop turns them back on.
        /// </summary>
        public void InitActors()
        {
            // make sure that all actors are correctly initialized in the beginning
            EnableGameObjects(true);
            for (int i = 0; i < HideObjects.Length; i++)
            {
                HideObjects[i].SetActive(true);
            }
        }

        /// <summary>
        /// Helpers run in this order on every call; on disable, only objects, particles and custom
        /// commands change.
        /// </summary>
        public void SetActorsActive(bool enable)
        {
            EnableGameObjects(enable);
            TriggerAnimationCommands(enable);
            EnableParticleSystems(enable);
            EnableCameras(enable);
            EnableFader(enable);
            TriggerAudio(enable);
            TriggerCustomCommands(enable);
        }

        /// <summary>
        /// HideObjects are deactivated whatever enable is, so disabling a group never brings them
        /// back; only InitActors does that.
        /// </summary>
        private void EnableGameObjects(bool enable)
        {
            for (int i = 0; i < ShowObjects.Length; i++)
            {
                ShowObjects[i].SetActive(enable);
            }
            for (int i = 0; i < HideObjects.Length; i++)
            {
                HideObjects[i].SetActive(false);
            }
        }

        private void TriggerAnimationCommands(bool enable)
        {
            if (enable)
            {
                for (int i = 0; i < AnimationCommands.Length; i++)
                {
                    AnimationCommands[i].StartActing();
                }
            }
        }

        /// <summary>
        /// Start systems follow enable, stop systems are stopped in both cases; null entries are
        /// skipped.
        /// </summary>
        private void EnableParticleSystems(bool enable)
        {
            for (int i = 0; i < StartParticleSystems.Length; i++)
            {
                if (StartParticleSystems[i] != null)
                {
                    if (enable)
                    {
                        StartParticleSystems[i].enableEmission = enable;
                        StartParticleSystems[i].Play();
                    }
                    else
                    {
                        StartParticleSystems[i].enableEmission = enable;
                        StartParticleSystems[i].Stop();
                    }
                }
            }
            for (int j = 0; j < StopParticleSystems.Length; j++)
            {
                if (StopParticleSystems[j] != null)
                {
                    StopParticleSystems[j].enableEmission = false;
                    StopParticleSystems[j].Stop();
                }
            }
        }

        private void EnableCameras(bool enable)
        {
            if (enable)
            {
                if (CameraBehaviourCommand.use)
                {
                    var system = Hierarchy.GetComponentWithTag<CutsceneCameraLayer>("CameraSystem");
                    system.CrossFade(CameraBehaviourCommand.cameraBehaviour, CameraBehaviourCommand.transitionDuration, null);
                }
            }
        }

        private void EnableFader(bool enable)
        {
            // The fader runs only on enable, and only while its enabled flag is set.
            if (enable && CameraFaderCommand.enabled)
            {
                CameraFaderCommand.Execute();
            }
        }

        private void TriggerAudio(bool enable)
        {
            if (enable)
            {
                for (int i = 0; i < AudioCommands.Length; i++)
                {
                    AudioCommands[i].Blast();
                }
            }
        }

        private void TriggerCustomCommands(bool enable)
        {
            if (enable)
            {
                foreach (var command in CustomCommands)
                {
                    command.Execute();
                }
            }
            else
            {
                foreach (var command in CustomCommands)
                {
                    command.Revert();
                }
            }
        }

        /// <summary>
        /// If the layer or the behaviour is missing, nothing is unregistered.
        /// </summary>
        public void Dispose()
        {
            var system = Hierarchy.GetComponentWithTag<CutsceneCameraLayer>("CameraSystem");
            if (system != null && CameraBehaviourCommand.cameraBehaviour!=null)
            {
                system.UnregisterBehaviour(CameraBehaviourCommand.cameraBehaviour);
            }
        }
    }
}
