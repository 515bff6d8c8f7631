/*
 * Counts a character's won missions. The constructor starts a coroutine that polls each frame
 * until a MissionSystem can be obtained, then subscribes to its finished event. Each winning
 * finish raises that type's count, advances ProgressIndex, marks the tutorial passed where it
 * applies, and saves. Dispose stops the polling and removes the subscription.
 */
using System.Collections;
using Sticky.Utils;

namespace Uncle
{
    /// <summary>
    /// Keeps a character's mission progress up to date: each mission won counts for its type and moves the
    /// progress on (a won tutorial is passed), and the progress is saved at once.
    /// </summary>
    public class PlayerDataTrackerMission
    {
        private readonly PlayerDataMission data;
        /// <summary>
        /// Stays unset until the coroutine finds it; Dispose uses it to decide whether there is a
        /// subscription to remove.
        /// </summary>
        private MissionSystem missionSystem;

        public PlayerDataTrackerMission(PlayerDataMission data)
        {
            this.data = data;
            // Passing this as the coroutine's context lets Dispose stop it with StopContextStatic.
            CoroutineService.StartCoroutineStatic(this.GetMissionSystem(), this);
        }

        public void Dispose()
        {
            // Stopping first prevents the coroutine from subscribing after Dispose has run.
            CoroutineService.StopContextStatic(this);
            if (this.missionSystem)
            {
                this.missionSystem.Events.Unsubscribe<MissionFinishedEvent>(this.OnMissionFinishedEvent);
            }
        }

        private IEnumerator GetMissionSystem()
        {
            // Tested with the type's bool conversion; the loop yields a frame between lookups
            // until one succeeds, then subscribes exactly once.
            while (!this.missionSystem)
            {
                this.missionSystem = Dependencies.Get<MissionSystem>();
                yield return null;
            }

            this.missionSystem.Events.Subscribe<MissionFinishedEvent>(this.OnMissionFinishedEvent);
        }

        private void OnMissionFinishedEvent(MissionFinishedEvent evt)
        {
            // Finishes whose current stage's winning condition is not met change nothing.
            if (!evt.CurrentMission.CurrentStage.MissionConditions.IsWinningConditionMet)
            {
                return;
            }

            var missionType = evt.CurrentMission.MissionData.MissionType;
            int count;
            // A type with no entry leaves count at 0, so its first win stores 1.
            this.data.MissionData.TryGetValue(missionType, out count);
            this.data.MissionData[missionType] = count + 1;
            this.data.ProgressIndex++;
            if (missionType == MissionType.Tutorial)
            {
                this.data.PassedTutorial = true;
            }

            // Saving on every win keeps the stored progress current without a separate save call.
            this.data.Save();
        }
    }
}
