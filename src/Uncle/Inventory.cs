/*
 * Holds the entity's ammo containers, one lookup per ammo type. Containers load their saved state
 * on Awake only in single-player mode. GameService must already be registered with ServiceLocator
 * by then.
 */
using Sticky.Utils.Services;
using System.Collections.Generic;
using UnityEngine;

namespace Uncle
{
	public class Inventory : MonoBehaviour
	{
		#region --[Fields]--

		[SerializeField] private List<AmmoContainer> ammunition = new List<AmmoContainer>();

		#endregion

		#region --[Methods]--

		protected void Awake()
		{
			var serviceLocator = ServiceLocator.Instance;
			var gameService = serviceLocator.Get<GameService>();
			if (gameService.CurrentMode == GameService.Mode.SinglePlayer)
			{
				foreach (var container in ammunition)
				{
					container.LoadFromSaveData();
				}
			}
		}

		/// <summary>
		/// Returns the first container whose Type matches; duplicates after it are never reached.
		/// </summary>
		protected bool TryGetAmmoContainer(AmmoType type, out AmmoContainer container)
		{
			for (int i = 0; i < ammunition.Count; i++)
			{
				if (ammunition[i].Type == type)
				{
				 	container = ammunition[i];
					return true;
				}
			}

			container = null;
			return false;
		}

		/// <summary>
		/// A type with no container reports 0.
		/// </summary>
		public int GetAmmoAmount(AmmoType type)
		{
			AmmoContainer container;
			return TryGetAmmoContainer(type, out container) ? container.Amount : 0;
		}

		/// <summary>
		/// Returns the container's Add result, or 0 when the type has no container.
		/// </summary>
		public int AddAmmoAmount(AmmoType type, int amount)
		{
			AmmoContainer container;
			return TryGetAmmoContainer(type, out container) ? container.Add(amount) : 0;
		}

		/// <summary>
		/// Returns the container's Withdraw result, or 0 when the type has no container.
		/// </summary>
		public int WithdrawAmmoAmount(AmmoType type, int amount)
		{
			AmmoContainer container;
			return TryGetAmmoContainer(type, out container) ? container.Withdraw(amount) : 0;
		}

		#endregion
	}
}
