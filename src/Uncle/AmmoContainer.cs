/*
 * Holds an amount of one ammo type and refuses transfers between containers of different types.
 * CanTransfer reports a type mismatch as false, while Transfer throws on one. LoadFromSaveData
 * reads the selected character's stored amount for this type from the player data service.
 */
using Sticky.Utils;
using Sticky.Utils.Services;
using System;
using UnityEngine;

namespace Uncle
{
	[Serializable]
	public class AmmoContainer : IntValueContainer
	{
		public AmmoType Type
		{
			get => type;
			private set => type = value;
		}

		[SerializeField]
		private AmmoType type;

		public AmmoContainer(AmmoType type, int capacity = int.MaxValue, int startAmount = 0)
			: base(capacity, startAmount)
		{
			Type = type;
		}

		public override bool CanTransfer(int amount, IntValueContainer targetContainer)
		{
			return HasSameType(targetContainer) && base.CanTransfer(amount, targetContainer);
		}

		public override int Transfer(int amount, IntValueContainer targetContainer)
		{
			// CanTransfer gives false for a type mismatch, but Transfer throws a
			// NotSupportedException instead of moving nothing.
			if (!HasSameType(targetContainer))
			{
				string message =
					$"Unable to transfer ammo from a {targetContainer.GetType().Name} to ammo container of for {Type}";
				throw new NotSupportedException(message);
			}

			return base.Transfer(amount, targetContainer);
		}

		public void LoadFromSaveData()
		{
			PlayerDataService service = ServiceLocator.Instance.Get<PlayerDataService>();
			int[] ammunition = service.SelectedCharacterData.WeaponInterface.Ammunition;
			// The save array is indexed by the enum's integer value. A negative stored amount
			// leaves the current amount unchanged.
			int amount = ammunition[(int)Type];
			if (amount >= 0)
			{
				SetAmount(amount);
			}
		}

		public bool HasSameType(IntValueContainer container)
		{
			// This is false for null and for containers that are not AmmoContainers.
			return container is AmmoContainer ammoContainer && ammoContainer.type == type;
		}
	}
}
