/*
 * Keeps one character's mission state (a tutorial flag, a progress index and a count per mission
 * type) and persists it through the base class's local int and string storage, with the dictionary
 * stored as JSON. Load reads all three values, falls back to an empty dictionary if
 * deserialization yields null, then reconciles its keys against the available missions. Save, Load
 * and ClearData share the same three keys, so those names must stay in step.
 */
using System.Collections.Generic;

namespace Uncle
{
    public class PlayerDataMission : PlayerData
    {
        public PlayerDataMission(CharacterID characterId) : base(characterId)
        {
            tracker = new PlayerDataTrackerMission(this);
            MissionData = new Dictionary<MissionType, int>();
        }
        #region Members
        public Dictionary<MissionType, int> MissionData { get; set; }

        public bool PassedTutorial { get; set; }

        public int ProgressIndex { get; set; }

        private PlayerDataTrackerMission tracker;
        #endregion

        public override void Dispose()
        {
            tracker.Dispose();
        }

        public override void Save()
        {
            SetLocalInt("passedTutorial", PassedTutorial ? 1 : 0);
            SetLocalInt("progressIndex", ProgressIndex);
            string DataAsString = Sticky.Utils.JSON.ToJson(MissionData, false);
            SetLocalString("missionData", DataAsString);
        }

        public override void Load()
        {
            // Any stored value other than 1 reads as false.
            PassedTutorial = GetLocalInt("passedTutorial", 0) == 1 ? true : false;
            ProgressIndex = GetLocalInt("progressIndex", 0);
            string savedDataString = GetLocalString("missionData", string.Empty);
            MissionData = Sticky.Utils.JSON.ToObject<Dictionary<MissionType, int>>(savedDataString);
            if (MissionData == null)
            {
                MissionData = new Dictionary<MissionType, int>();
            }
            // Runs after the null fallback, so the dictionary it edits always exists.
            CheckDataIntegrity();
        }

        public override void ClearData()
        {
            SetLocalInt("passedTutorial", 0);
            SetLocalInt("progressIndex", 0);
            PassedTutorial = false;
            ProgressIndex = 0;
            // The empty dictionary gets no keys until the next Load.
            MissionData = new Dictionary<MissionType, int>();
            string DataAsString = Sticky.Utils.JSON.ToJson(MissionData, false);
            SetLocalString("missionData", DataAsString);
        }

        /// <summary>
        /// Drops counts for mission types the library does not list as available, then adds each
        /// missing available type at 0. For example, saved {A:3, B:1} with available [A, C] becomes
        /// {A:3, C:0}.
        /// </summary>
        private void CheckDataIntegrity()
        {
            List<MissionType> availableMissions = SerializedMissionLibrary.Instance.AvailableMissionTypes;
            MissionType[] allMissions = System.Enum.GetValues(typeof(MissionType)) as MissionType[];
            for (int i = 0; i < allMissions.Length; i++)
            {
                if (availableMissions.Contains(allMissions[i]))
                {
                    continue;
                }
                if (MissionData.ContainsKey(allMissions[i]))
                {
                    MissionData.Remove(allMissions[i]);
                }            
            }

            for (int i=0; i<availableMissions.Count; i++)
            {
                if (! MissionData.ContainsKey(availableMissions[i]))
                {
                    MissionData.Add(availableMissions[i], 0);
                }
            }
        }
    }
}
