/*
 * One weapon's description: its set, id, ammo, a pickup name localized from the "Game" table, and
 * the distances the AI uses. Every value is fixed at construction.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	public class WeaponDetails
	{
		/// <summary>
		/// The three AI ranges are stored unchanged; for the sniper they are 10, 40 and 6.
		/// </summary>
		public WeaponDetails(WeaponSet set, int id, AmmoType ammoType, string nameKey, float minRangeAI, float maxRangeAI, float panicRangeAI)
		{
			Set = set;
			ID = id;
			AmmoType = ammoType;
			PickupText = SerializedString.CreateLocalized("Game", nameKey);
			MinRangeAI = minRangeAI;
			MaxRangeAI = maxRangeAI;
			PanicRangeAI = panicRangeAI;
		}

		public WeaponSet Set { get; private set; }
		public int ID { get; private set; }
		public AmmoType AmmoType { get; private set; }
		public SerializedString PickupText { get; private set; }
		public Sprite InventoryButton { get; private set; }
		public float MinRangeAI { get; private set; }
		public float MaxRangeAI { get; private set; }
		public float PanicRangeAI { get; private set; }
	}
}
