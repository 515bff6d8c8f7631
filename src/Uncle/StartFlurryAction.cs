/*
 * Starts analytics on activation. It makes sure a random user id exists in PlayerPrefs, requests
 * the Flurry, flow-state, button and game analytics services from the locator, and then hands the
 * id to the Flurry service.
 */
using Sticky.Utils.Flow;
using Sticky.Utils.Services;
using UnityEngine;
using System;
using Sticky.Utils.Flurry;

namespace Uncle
{
    public class StartFlurryAction : FlowAction
    {
        private const string PLAYER_PREFS_KEY = "FlurryPlayerID";

        protected override void OnActivate()
        {
            base.OnActivate();

            // The id is generated only when the key is missing and is read back below, so later
            // runs reuse the stored id.
            if (!PlayerPrefs.HasKey(PLAYER_PREFS_KEY))
            {
                string id = Guid.NewGuid().ToString();
                PlayerPrefs.SetString(PLAYER_PREFS_KEY, id);
                Debug.Log("Created Flurry user id: " + id);
            }
            ServiceLocator.Instance.Get<FlurryAnalyticsService>();
            ServiceLocator.Instance.Get<FlurryFlowStateTrackerService>();
            ServiceLocator.Instance.Get<ButtonAnalyticsService>();
            ServiceLocator.Instance.Get<FlurryGameService>();

            string userId = PlayerPrefs.GetString(PLAYER_PREFS_KEY);
            ServiceLocator.Instance.Get<FlurryAnalyticsService>().SetUserId(userId);
        }
    }
}
