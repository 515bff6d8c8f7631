/*
 * Reads a character's upgrade levels from its saved keys, with 0 where nothing has been saved. It
 * also gives each level as a fraction of the maximum and names the character's special skill.
 */
namespace Uncle
{
    /// <summary>
    /// A character's upgrade levels, from 0 up to the maximum level.
    /// </summary>
    public class PlayerDataInterfaceUpgrade : PlayerData
    {
        /// <summary>
        /// Every upgrade type shares this cap.
        /// </summary>
        private const int MAX_LEVEL = 5;

        public PlayerDataInterfaceUpgrade(CharacterID characterId) : base(characterId)
        {
        }

        public int StealthLevel
        {
            get { return this.GetLevel(PlayerDataUpgradeType.Stealth); }
        }

        /// <summary>
        /// The type is not used; every type returns 5.
        /// </summary>
        public int GetMaxLevel(PlayerDataUpgradeType type)
        {
            return MAX_LEVEL;
        }

        public float GetNormalizedLevel(PlayerDataUpgradeType type)
        {
            // For example, level 3 gives 3 / 5 = 0.6, and an unsaved level gives 0.
            return (float)this.GetLevel(type) / this.GetMaxLevel(type);
        }

        /// <summary>
        /// The upgrade the character is best at.
        /// </summary>
        public PlayerDataUpgradeType GetSpecialSkill()
        {
            // Kuryakin's special skill is Strength; every other character's is Stealth.
            return this.characterId == CharacterID.Kuryakin ? PlayerDataUpgradeType.Strength : PlayerDataUpgradeType.Stealth;
        }

        private int GetLevel(PlayerDataUpgradeType type)
        {
            // The key is built from the type's name, for example "upgrade_Health".
            return this.GetLocalInt("upgrade_" + type, 0);
        }
    }
}
