/*
 * Global events for game flow: one carries the AsyncOperation of a level load, one carries the
 * upgrade type a skill point was spent on, and two carry no data.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
    public class AsyncLevelLoadEvent : IGlobalEvent
    {
        public readonly AsyncOperation Operation;

        public AsyncLevelLoadEvent(AsyncOperation operation)
        {
            Operation = operation;
        }
    }

    public class GameLoadedEvent : IGlobalEvent
    {
    }

    public class ReadyAfterGameOverEvent : IGlobalEvent
    {
    }

    public class PlayerSpendSkillPointEvent : IGlobalEvent
    {
        public readonly PlayerDataUpgradeType UpgradeType;

        public PlayerSpendSkillPointEvent(PlayerDataUpgradeType upgradeType)
        {
            UpgradeType = upgradeType;
        }
    }
}
