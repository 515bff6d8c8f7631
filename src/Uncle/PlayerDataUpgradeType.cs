/*
 * Kinds of upgrade a character can level.
 */
namespace Uncle
{
    public enum PlayerDataUpgradeType
    {
        Health,
        Stealth,
        Strength
    }
}
