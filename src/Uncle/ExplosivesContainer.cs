/*
 * Marks a detonation point on a vehicle and keeps a static list of all enabled containers.
 * Detonating sends a TakeDamageEvent of 9999 Detonation damage to the nearest parent Entity, both
 * on that entity's bus and globally.
 */
using UnityEngine;
using System.Collections.Generic;
using Sticky.Utils;

namespace Uncle
{
	public class ExplosivesContainer : MonoBehaviour
	{
		[SerializeField] private Transform[] clippingPoints;	// The positions where we should raycast out from to avoid interior obstacle clipping
		Entity vehicle;

		/// <summary>
		/// Holds only the enabled containers, because each one adds itself in OnEnable and removes
		/// itself in OnDisable.
		/// </summary>
		static List<ExplosivesContainer> allContainers = new List<ExplosivesContainer>();
		public static IEnumerable<ExplosivesContainer> AllContainers { get { return allContainers; } }
        public IEnumerable<Transform> ClippingPoints { get { return clippingPoints; }}
        /// <summary>
        /// Only stored here; this class never reads it.
        /// </summary>
        public bool ScheduledForDetonation { get; set;}

		protected void OnEnable()
		{
			allContainers.Add(this);
		}

		protected void OnDisable()
		{
			allContainers.Remove(this);
		}

		protected void OnDrawGizmos()
		{
			Gizmos.color = Color.grey;
			foreach (var point in clippingPoints)
			{
				Gizmos.DrawSphere(point.position, 0.1f);
			}

			Gizmos.color = new Color(1, 1, 0);
			Gizmos.DrawSphere(this.transform.position, 0.1f);
		}

		public void Detonate(Entity entity)
		{
			DoDetonate(entity);
		}

		void DoDetonate(Entity offender)
		{
			// The parent entity is looked up lazily and cached. Without one, detonation does
			// nothing.
			if (vehicle == null)
			{
				vehicle = GetComponentInParent<Entity>();
				if (vehicle == null) { return; /* No relevant entity to damage */ }
			}

			DamageInfo info = new DamageInfo(offender, vehicle, DamageType.Detonation, 9999f);

			var e = new TakeDamageEvent(info);
			vehicle.Events.Invoke(e);
			GlobalEvents.Invoke(e);
		}

		/// <summary>
		/// Editor test: the cached vehicle is passed as the offender, and it is null before the
		/// first detonation resolves it.
		/// </summary>
		[ContextMenu("Detonate")]
		void DetonateEditor()
		{
			DoDetonate(vehicle);
		}
	}
}
