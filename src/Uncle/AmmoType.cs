/*
 * Kinds of ammunition; None is the default, zero value.
 */
namespace Uncle
{
	public enum AmmoType
	{
		None,
		PistolAmmo,
		MachineGunAmmo,
		SniperAmmo,
		Explosives
	}
}
