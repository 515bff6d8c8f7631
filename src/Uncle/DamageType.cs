/*
 * The four kinds of damage a hit can be tagged with.
 */
namespace Uncle
{
	public enum DamageType
	{
		Projectile,
		Impact,
		Explosion,
		Detonation
	}
}
