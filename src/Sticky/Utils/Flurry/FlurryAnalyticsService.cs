using Sticky.Utils.Services;
using UnityEngine;

namespace Sticky.Utils.Flurry
{
    /// <summary>
    /// The game's analytics: each event leaves the game as a log line.
    /// </summary>
    public class FlurryAnalyticsService : IService
    {
        public void SetUserId(string userId)
        {
            Debug.Log("[Flurry] User id: " + userId);
        }

        public void LogEvent(string eventName, bool timed)
        {
            Debug.Log("[Flurry] Event: " + eventName + (timed ? " (timed)" : string.Empty));
        }
    }
}
