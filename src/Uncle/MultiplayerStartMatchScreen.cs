/*
 * Pre-match screen showing a countdown label taken from the match state. It shows 5 during the
 * countdown state, counts down from 5 during the start state, and shows 0 otherwise.
 */
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
    public class MultiplayerStartMatchScreen : MonoBehaviour
    {
        [SerializeField]
        private LocalizedText remainingTimeLabel;

        private MultiplayerMatchService matchService;

        protected void OnEnable()
        {
            var serviceLocator = ServiceLocator.Instance;
            matchService = serviceLocator.Get<MultiplayerMatchService>();
        }

        protected void Update()
        {
            if (!matchService.IsInMatch)
                return;

            float remainingTime = 0f;
            if (matchService.CurrentState == MatchState.Countdown)
            {
                // The countdown state shows a fixed 5. The decreasing count is shown only once the
                // start state begins.
                remainingTime = 5f;
            }
            else if (matchService.CurrentState == MatchState.Start)
            {
                // For example, 1.6 seconds into the start state gives 3.4, shown as 3. Values
                // below zero are clamped to 0.
                remainingTime = 5f - matchService.CurrentStateDuration;
            }
            this.remainingTimeLabel.SetVariable("time", new UnlocalizedStringItem(Mathf.Max(0f, remainingTime).ToString("0")));
        }
    }
}
