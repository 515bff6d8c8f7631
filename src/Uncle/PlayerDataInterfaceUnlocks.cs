namespace Uncle
{
    /// <summary>
    /// The unlockable items a character has got in the game.
    /// </summary>
    public class PlayerDataInterfaceUnlocks : PlayerData
    {
        public PlayerDataInterfaceUnlocks(CharacterID characterId) : base(characterId)
        {
        }

        public bool HasKey(UnlockableItem item)
        {
            return this.GetLocalInt("gameUnlock_" + item, 0) == 1;
        }

        public void Add(UnlockableItem item)
        {
            this.SetLocalInt("gameUnlock_" + item, 1);
        }
    }
}
