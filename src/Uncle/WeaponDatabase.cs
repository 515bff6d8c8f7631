/*
 * A fixed table of weapon details: two sets, Solo and Kuryakin, with the same five weapons, looked
 * up by id or by set.
 */
using System.Collections.Generic;
using System.Linq;

namespace Uncle
{
	/// <summary>
	/// The weapons of each character's set; the id is the Weapon.Id and the animator's "Weapon" value.
	/// </summary>
	public static class WeaponDatabase
	{
		/// <summary>
		/// Both sets use the ids 0 to 3 and WeaponTypes.EXPLOSIVES (4), so an id alone does not
		/// tell which set a row belongs to.
		/// </summary>
		private static readonly WeaponDetails[] weapons =
		{
			new WeaponDetails(WeaponSet.Solo, 0, AmmoType.None, "weapon_fists", 0f, 1.5f, 0f),
			new WeaponDetails(WeaponSet.Solo, 1, AmmoType.PistolAmmo, "weapon_pistol", 3f, 15f, 2f),
			new WeaponDetails(WeaponSet.Solo, 2, AmmoType.MachineGunAmmo, "weapon_machinegun", 4f, 20f, 3f),
			new WeaponDetails(WeaponSet.Solo, 3, AmmoType.SniperAmmo, "weapon_sniper", 10f, 40f, 6f),
			new WeaponDetails(WeaponSet.Solo, WeaponTypes.EXPLOSIVES, AmmoType.Explosives, "weapon_explosives", 0f, 3f, 0f),
			new WeaponDetails(WeaponSet.Kuryakin, 0, AmmoType.None, "weapon_fists", 0f, 1.5f, 0f),
			new WeaponDetails(WeaponSet.Kuryakin, 1, AmmoType.PistolAmmo, "weapon_pistol", 3f, 15f, 2f),
			new WeaponDetails(WeaponSet.Kuryakin, 2, AmmoType.MachineGunAmmo, "weapon_machinegun", 4f, 20f, 3f),
			new WeaponDetails(WeaponSet.Kuryakin, 3, AmmoType.SniperAmmo, "weapon_sniper", 10f, 40f, 6f),
			new WeaponDetails(WeaponSet.Kuryakin, WeaponTypes.EXPLOSIVES, AmmoType.Explosives, "weapon_explosives", 0f, 3f, 0f)
		};

		/// <summary>
		/// Returns the first row with that id, which is always the Solo row because the Solo rows
		/// come first; an id not in the table gives null.
		/// </summary>
		public static WeaponDetails GetWeaponWithID(int id)
		{
			return weapons.FirstOrDefault(weapon => weapon.ID == id);
		}

		/// <summary>
		/// Filters lazily in table order; for Kuryakin it yields the five Kuryakin rows, ids 0 to
		/// 4.
		/// </summary>
		public static IEnumerable<WeaponDetails> GetWeapons(WeaponSet set)
		{
			return weapons.Where(weapon => weapon.Set == set);
		}
	}
}
