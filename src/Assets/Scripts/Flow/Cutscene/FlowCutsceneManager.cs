/*
 * Connects a child GenericCutscene to the flow. Once the channel is registered it listens to the
 * cutscene, and when the cutscene stops it continues the flow and announces the end globally.
 */
using Sticky.Utils;
using UnityEngine;
using Uncle;

namespace Assets.Scripts.Flow.Cutscene
{
    public class FlowCutsceneManager : MonoBehaviour, ICommunicant
    {
        private GenericCutscene cutscene;

        private IEventDispatcher dispatcher;

        public void RegisterCommunicationChannel(IEventDispatcher communicationChannel)
        {
            this.dispatcher = communicationChannel;
            // GetComponentInChildren also checks this object itself, and a cutscene must be found
            // or the subscriptions below throw.
            this.cutscene = GetComponentInChildren<GenericCutscene>();
            this.cutscene.OnStopEvent += OnStop;
            this.cutscene.OnStartEvent += OnStart;
        }

        private void OnStart()
        {
        }

        private void OnStop()
        {
            dispatcher.Invoke(new FlowContinueEvent());
            GlobalEvents.Invoke(new CutSceneFinishedEvent());

            // Unsubscribing keeps a later stop from continuing the flow a second time.
            cutscene.OnStopEvent -= OnStop;
            cutscene.OnStartEvent -= OnStart;
        }
    }
}
