/*
 * Each use does one of two things. It can spend one magazine round to mark the nearest unmarked
 * container within placeDistance and remember it. Otherwise, when nothing can be placed, it blows
 * up every remembered container and forgets them all. The search skips marked containers until
 * detonation clears their flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// The explosives weapon: using it places a charge on the nearest free ExplosivesContainer in reach,
	/// or, with none in reach, detonates every charge placed.
	/// </summary>
	public class ExplosivesManager : Weapon
	{
		[SerializeField]
		private float placeDistance = 3f;

		[SerializeField]
		private GameObject explosionPrefab;

		/// <summary>
		/// Containers placed since the last detonation; any destroyed meanwhile compare equal to
		/// null and are skipped.
		/// </summary>
		private readonly List<ExplosivesContainer> placed = new List<ExplosivesContainer>();

		public bool CanPlace()
		{
			var magazine = GetComponent<ExplosivesMagazine>();
			return magazine != null && magazine.AmmoInClip > 0 && FindContainer() != null;
		}

		public bool CanDetonate()
		{
			return placed.Count > 0;
		}

		public override bool StartUse()
		{
			if (!base.StartUse())
			{
				return false;
			}

			// Placing takes priority: while a charge and a free container are in reach, a use
			// never detonates.
			if (CanPlace())
			{
				var container = FindContainer();
				GetComponent<ExplosivesMagazine>().TryFire();
				container.ScheduledForDetonation = true;
				placed.Add(container);
			}
			else if (CanDetonate())
			{
				Detonate();
			}

			return true;
		}

		private void Detonate()
		{
			foreach (var container in placed)
			{
				if (container == null)
				{
					continue;
				}

				container.ScheduledForDetonation = false;
				if (explosionPrefab != null)
				{
					ContextService.Instantiate(explosionPrefab, container.transform.position, Quaternion.identity);
				}
				container.Detonate(Wielder);
			}

			placed.Clear();
		}

		private ExplosivesContainer FindContainer()
		{
			// Distance is measured from the wielder if there is one, otherwise from the weapon
			// itself.
			Vector3 position = Wielder != null ? Wielder.transform.position : transform.position;
			ExplosivesContainer nearest = null;
			// Starting at the reach limits the search to that range; with reach 3, containers at
			// 2.5 then 1.2 leave the 1.2 one as nearest.
			float nearestDistance = placeDistance;

			foreach (var container in ExplosivesContainer.AllContainers)
			{
				float distance = Vector3.Distance(position, container.transform.position);
				if (!container.ScheduledForDetonation && distance <= nearestDistance)
				{
					nearest = container;
					nearestDistance = distance;
				}
			}

			return nearest;
		}
	}
}
