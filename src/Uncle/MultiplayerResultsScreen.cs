/*
 * Results screen that shows how much of the results phase remains and lets the player leave the
 * match. The match service is fetched each time the screen is enabled. Outside a match the label
 * is left unchanged.
 */
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Uncle
{
    public class MultiplayerResultsScreen : MonoBehaviour
    {
        [SerializeField]
        private Button leaveButton;

        [SerializeField]
        private LocalizedText remainingTimeLabel;

        private MultiplayerMatchService matchService;

        protected void Awake()
        {
            leaveButton.onClick.AddListener(OnLeaveButtonPressed);
        }

        protected void OnEnable()
        {
            var serviceLocator = ServiceLocator.Instance;
            matchService = serviceLocator.Get<MultiplayerMatchService>();
        }

        protected void Update()
        {
            // Outside a match the label keeps whatever value it showed last.
            if (!matchService.IsInMatch)
                return;

            float remainingTime = 0f;
            if (matchService.CurrentState == MatchState.Results)
            {
                // Counts down five seconds from the start of the results state. For example, a
                // duration of 2.3 gives 2.7, which the "0" format shows as 3. Negative values are
                // clamped to 0, and any other state shows 0.
                remainingTime = 5f - matchService.CurrentStateDuration;
            }
            this.remainingTimeLabel.SetVariable("time", new UnlocalizedStringItem(Mathf.Max(0f, remainingTime).ToString("0")));
        }

        private void OnLeaveButtonPressed()
        {
            matchService.LeaveMatch(MultiplayerMatchService.LeaveReason.UserChoice);
        }
    }
}
