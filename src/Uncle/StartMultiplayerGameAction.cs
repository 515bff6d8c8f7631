/*
 * Registers the flow's channel with the MultiplayerGameService on activation and starts the
 * service if it is not running. It stops the service when the state deactivates. The channel is
 * stored at initialization, so initialization must come before activation.
 */
using Sticky.Utils;
using Sticky.Utils.Flow;
using Sticky.Utils.Services;

namespace Uncle
{
    /// <summary>
    /// Runs the multiplayer round service on the flow's channel while its state is active.
    /// </summary>
    public class StartMultiplayerGameAction : FlowAction
    {
        private IEventDispatcher dispatcher;
        private MultiplayerGameService multiplayerGameService;

        protected override void OnInitialize(IEventDispatcher communicationChannel)
        {
            base.OnInitialize(communicationChannel);

            dispatcher = communicationChannel;
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            multiplayerGameService = ServiceLocator.Instance.Get<MultiplayerGameService>(false);
            multiplayerGameService.RegisterCommunicationChannel(dispatcher);
            // Activating while the service is already running does not restart it.
            if (!multiplayerGameService.IsRunning)
            {
                multiplayerGameService.Start();
            }
        }

        protected override void OnDeactivate()
        {
            // The service is stopped before the base deactivation runs.
            multiplayerGameService.Stop();

            base.OnDeactivate();
        }
    }
}
