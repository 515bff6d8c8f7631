/*
 * Named weapon ids; explosives have id 4 in both weapon sets.
 */
namespace Uncle
{
	public static class WeaponTypes
	{
		public const int EXPLOSIVES = 4;
	}
}
