/*
 * Connects a flow state to the GameService. The channel is stored when the action is initialized
 * and registered with the service when it activates. Interaction calls are passed on to the
 * service and do nothing before activation.
 */
using Sticky.Utils;
using Sticky.Utils.Flow;
using Sticky.Utils.Services;

namespace Uncle
{
    /// <summary>
    /// Starts the game session on the flow's channel; the game pauses while its layer is covered.
    /// </summary>
    public class StartGameAction : FlowAction, IInteractive
    {
        private IEventDispatcher dispatcher;
        private GameService gameService;

        public bool IsInteractive
        {
            // Reports false until activation has obtained the service.
            get { return gameService != null && gameService.IsInteractive; }
        }

        protected override void OnInitialize(IEventDispatcher communicationChannel)
        {
            base.OnInitialize(communicationChannel);

            dispatcher = communicationChannel;
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            gameService = ServiceLocator.Instance.Get<GameService>();
            // Relies on OnInitialize having stored the dispatcher before activation.
            gameService.RegisterCommunicationChannel(dispatcher);
        }

        public void EnableInteraction()
        {
            if (gameService != null)
            {
                gameService.EnableInteraction();
            }
        }

        public void DisableInteraction()
        {
            if (gameService != null)
            {
                gameService.DisableInteraction();
            }
        }
    }
}
