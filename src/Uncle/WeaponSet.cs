/*
 * The two characters' weapon sets that WeaponDatabase groups its rows by.
 */
namespace Uncle
{
	public enum WeaponSet
	{
		Solo,
		Kuryakin
	}
}
