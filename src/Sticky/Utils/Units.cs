/*
 * Converts by going through meters: 10 feet to meters is 10 * 0.3048 / 1 = 3.048, and back is
 * 3.048 * 1 / 0.3048 = 10.
 */
namespace Sticky.Utils
{
    public static class Units
    {
        public enum UnitType
        {
            METERS,
            FEET
        }

        public static float Convert(float value, UnitType from, UnitType to)
        {
            return value * InMeters(from) / InMeters(to);
        }

        private static float InMeters(UnitType unit)
        {
            return unit == UnitType.FEET ? 0.3048f : 1f;
        }
    }
}
