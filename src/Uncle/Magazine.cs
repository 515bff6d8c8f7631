using System;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// The clip of a weapon; it reloads from the wielder's Inventory, or without limit for a wielder that has none.
	/// </summary>
	public class Magazine : MonoBehaviour
	{
		[SerializeField]
		private AmmoContainer clip = new AmmoContainer(AmmoType.PistolAmmo, 12, 12);

		public event Action preventedFireEvent;

		public int AmmoInClip
		{
			get { return clip.Amount; }
		}

		public bool CanReload
		{
			get
			{
				var inventory = Inventory;
				return clip.Amount < clip.Capacity && (inventory == null || inventory.GetAmmoAmount(clip.Type) > 0);
			}
		}

		private Inventory Inventory
		{
			get
			{
				var weapon = GetComponentInParent<Weapon>();
				return weapon == null || weapon.Wielder == null ? null : weapon.Wielder.GetComponentInChildren<Inventory>();
			}
		}

		public void Reload()
		{
			var inventory = Inventory;
			int missing = clip.Capacity - clip.Amount;
			clip.Add(inventory == null ? missing : inventory.WithdrawAmmoAmount(clip.Type, missing));
		}

		/// <summary>
		/// Takes one round for a shot; an empty clip raises preventedFireEvent instead.
		/// </summary>
		public bool TryFire()
		{
			if (clip.Withdraw(1) == 1)
			{
				return true;
			}

			if (preventedFireEvent != null)
			{
				preventedFireEvent();
			}

			return false;
		}
	}
}
