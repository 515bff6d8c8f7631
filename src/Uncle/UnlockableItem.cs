/*
 * Items that a valid code or a find unlocks, kept in the selected character's GameUnlocks.
 */
namespace Uncle
{
    public enum UnlockableItem
    {
        BlackSuits,
        Harbor,
        IllyaSpySuit,
        InfiniteAmmo,
        Invincibility,
        LaserCutter,
        RockCrawler,
        SoloSpySuit,
        SpecialMachineGun,
        SportsCar
    }
}
