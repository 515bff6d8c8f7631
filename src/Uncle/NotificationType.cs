/*
 * Kinds of notification: a plain one, or one for a weapon pickup.
 */
namespace Uncle
{
	public enum NotificationType
	{
		Normal,
		WeaponPickup
	}
}
