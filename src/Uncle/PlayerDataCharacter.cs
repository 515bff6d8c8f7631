/*
 * Groups one character's unlocks, weapons and upgrades. All three are built in the constructor for
 * the same character id, so they share its key prefix.
 */
namespace Uncle
{
    /// <summary>
    /// Everything the player's save holds for one character.
    /// </summary>
    public class PlayerDataCharacter
    {
        /// <summary>
        /// All three parts are created together and the properties are never reassigned afterwards.
        /// </summary>
        public PlayerDataCharacter(CharacterID characterId)
        {
            this.GameUnlocks = new PlayerDataInterfaceUnlocks(characterId);
            this.WeaponInterface = new PlayerDataInterfaceWeapon(characterId);
            this.UpgradeInterface = new PlayerDataInterfaceUpgrade(characterId);
        }

        public PlayerDataInterfaceUnlocks GameUnlocks { get; private set; }

        public PlayerDataInterfaceWeapon WeaponInterface { get; private set; }

        public PlayerDataInterfaceUpgrade UpgradeInterface { get; private set; }
    }
}
