using Sticky.Utils.Services;

namespace Uncle
{
    /// <summary>
    /// The player's experience progress, kept in the player's save.
    /// </summary>
    public class PlayerXPProgressService : IService
    {
        private readonly PlayerDataService playerData;

        public PlayerXPProgressService(PlayerDataService playerData)
        {
            this.playerData = playerData;
        }
    }
}
