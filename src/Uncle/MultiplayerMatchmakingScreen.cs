/*
 * Screen shown while matchmaking runs, translating matchmaking results and button presses into
 * flow events. Success and failure handlers are attached only while the screen is enabled. When
 * the flow registers its channel and matchmaking has already stopped, failure is reported at once,
 * so the flow does not wait for an event that will not come. The cancel and quit buttons both
 * cancel matchmaking, leave the reception if it was joined, and cancel the flow. The continue
 * button only moves the flow on.
 */
using Sticky.Utils;
using Sticky.Utils.Multiplayer.Flow;
using Sticky.Utils.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Uncle
{
  public class MultiplayerMatchmakingScreen : MonoBehaviour, ICommunicant
  {
      [SerializeField]
      private Button cancelButton;
      [SerializeField]
      private Button quitButton;
      [SerializeField]
      private Button continuePlayingButton;

      private MultiplayerMatchmakingService matchmakingService;
      private MultiplayerReceptionService receptionService;

      private IEventDispatcher communicationChannel;

      protected void Awake()
      {
          var serviceLocator = ServiceLocator.Instance;
          matchmakingService = serviceLocator.Get<MultiplayerMatchmakingService>();
          receptionService = serviceLocator.Get<MultiplayerReceptionService>();

          cancelButton.onClick.AddListener(OnCancelButtonPressed);
          // Both buttons share one handler, so quitting behaves exactly like cancelling.
          quitButton.onClick.AddListener(OnCancelButtonPressed);
          continuePlayingButton.onClick.AddListener(OnContinuePlayingPressed);
      }

      protected void OnEnable()
      {
          // Subscribing only while enabled means results that arrive while the screen is hidden
          // are not turned into flow events.
          this.matchmakingService.MatchMakingSucceeded += this.OnMatchmakingSucceeded;
          this.matchmakingService.MatchMakingFailed += this.OnMatchmakingFailed;
      }

      protected void OnDisable()
      {
          this.matchmakingService.MatchMakingSucceeded -= this.OnMatchmakingSucceeded;
          this.matchmakingService.MatchMakingFailed -= this.OnMatchmakingFailed;
      }

      public void RegisterCommunicationChannel(IEventDispatcher communicationChannel)
      {
          this.communicationChannel = communicationChannel;
          // Handles matchmaking that stopped before the screen was ready. The failure event goes
          // straight through the channel just stored.
          if (!this.matchmakingService.MatchmakingActive)
          {
              this.OnMatchmakingFailed();
          }
      }

      private void OnMatchmakingSucceeded()
      {
          this.communicationChannel.Invoke(new FlowMatchmakingSuccesfullEvent());
      }

      private void OnMatchmakingFailed()
      {
          this.communicationChannel.Invoke(new FlowMatchmakingFailedEvent());
      }

      private void OnCancelButtonPressed()
      {
          // Matchmaking is cancelled first, then the reception is left if it was joined, and then
          // the flow is told.
          this.matchmakingService.CancelMatchMaking();

          if (this.receptionService.IsInReception)
          {
              this.receptionService.Leave();
          }
          this.communicationChannel.Invoke(new FlowCancelEvent());
      }

      private void OnContinuePlayingPressed()
      {
          this.communicationChannel.Invoke(new FlowContinueEvent());
      }
  }
}
