/*
 * Lobby screen that connects two kinds of buttons to the multiplayer flow. The random-opponent
 * button starts random matchmaking and moves the flow on, but only once the reception service is
 * ready. Every close button leaves the reception if it has been joined and cancels the flow. The
 * services come from the locator in Awake, and the flow provides the communication channel before
 * any click is handled.
 */
using Sticky.Utils;
using Sticky.Utils.Multiplayer.Flow;
using Sticky.Utils.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Uncle
{
    public class MultiplayerLobbyScreen : MonoBehaviour, ICommunicant
    {
        [SerializeField]
        private Button randomOpponentButton;

        [SerializeField]
        private Button[] closeButtons;

        private IEventDispatcher communicationChannel;

        private MultiplayerMatchmakingService matchmakingService;
        private MultiplayerReceptionService receptionService;

        protected void Awake()
        {
            IServiceLocator serviceLocator = ServiceLocator.Instance;
            this.matchmakingService = serviceLocator.Get<MultiplayerMatchmakingService>();
            this.receptionService = serviceLocator.Get<MultiplayerReceptionService>();

            this.randomOpponentButton.onClick.AddListener(OnRandomOpponentClicked);
            foreach (Button btn in closeButtons)
            {
                btn.onClick.AddListener(OnLeaveLobby);
            }
        }

        public void RegisterCommunicationChannel(IEventDispatcher communicationChannel)
        {
            this.communicationChannel = communicationChannel;
        }

        /// <summary>
        /// Clicks made before the reception is ready are ignored without feedback.
        /// </summary>
        private void OnRandomOpponentClicked()
        {
            if (this.receptionService.Ready)
            {
                this.matchmakingService.FindRandomMatch();
                this.communicationChannel.Invoke(new FlowContinueEvent());
            }
        }

        private void OnLeaveLobby()
        {
            // Leaving is attempted only when inside the reception, but the flow is cancelled
            // either way.
            if (this.receptionService.IsInReception)
            {
                this.receptionService.Leave();
            }
            this.communicationChannel.Invoke(new FlowCancelEvent());
        }
  
    }
}
