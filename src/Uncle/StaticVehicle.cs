/*
 * A parked vehicle that registers under its id with the multiplayer car manager. It turns damage
 * and death events from its own Entity into id-tagged events, but only when the local player
 * caused them. When it dies, it asks StaticVehicleSpawnService to bring back a new copy of its
 * prefab at the same place and under the same parent. Damage and Destroy let outside code raise
 * those events with no offender.
 */
using System;
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
	public class StaticVehicle : MonoBehaviour
	{
		/// <summary>
		/// Both events start with empty handlers, so they can be raised without a null check.
		/// </summary>
		public event Action<string, DamageType, float> TookDamage = (a, b, c) => { };

		public event Action<string, DamageType> Destroyed = (a, b) => { };

		[SerializeField]
		private string id;

		[SerializeField, WeakResource(typeof(GameObject))]
		private string prefab;

		private MultiplayerCarManager carService;

		private Entity owner;

		public GameObject Prefab
		{
			get { return prefab.Load<GameObject>().Value; }
		}

		public Entity Owner
		{
			get { return owner; }
		}

		protected void Start()
		{
			// The id has to be set before Start runs. CreateVehicle in StaticVehicleSpawnService
			// calls SetID right after instantiating, which is early enough for respawned copies.
			if (string.IsNullOrEmpty(id))
			{
				throw new Exception("[StaticVehicle] Missing ID!"); 
			}

			if (prefab == null)
			{
				throw new Exception("[StaticVehicle] Prefab is null!");
			}

			carService = ServiceLocator.Instance.Get<MultiplayerCarManager>();
			carService.RegisterStaticCar(id, this);
		}

		protected void OnEnable()
		{
			// The Entity is looked up on every enable. Without one, Damage and Destroy do nothing
			// and no events are relayed.
			owner = GetComponent<Entity>();
			if (owner != null)
			{
				owner.Events.Subscribe<TakeDamageEvent>(OnTakeDamage);
				owner.Events.Subscribe<EntityDiedEvent>(OnEntityDied);
			}
		}

		protected void OnDisable()
		{
			if (owner != null)
			{
				owner.Events.Unsubscribe<TakeDamageEvent>(OnTakeDamage);
				owner.Events.Unsubscribe<EntityDiedEvent>(OnEntityDied);
			}
		}

		protected void OnDestroy()
		{
			// carService is only set once Start has succeeded, so an object that failed its checks
			// never unregisters.
			if (carService != null)
			{
				carService.UnregisterStaticCar(id);
			}
		}

		public void SetID(string id)
		{
			this.id = id;
		}

		public void Damage(DamageType type, float amount)
		{
			if (owner != null)
			{
				// The offender is null here, so OnTakeDamage raises TookDamage for these calls
				// only if GetLocalPlayer also returns null.
				DamageInfo info = new DamageInfo(null, owner, type, amount, owner.transform.position, Vector3.forward);
				owner.Events.Invoke(new TakeDamageEvent(info));
			}
		}

		public void Destroy(DamageType type)
		{
			if (owner != null)
			{
				DamageInfo info = new DamageInfo(null, owner, type, 1, owner.transform.position, Vector3.forward);
				owner.Events.Invoke(new EntityDiedEvent(info));
			}
		}

		private void OnTakeDamage(TakeDamageEvent evt)
		{
			if (evt.Info.Offender == EntityUtils.GetLocalPlayer())
			{
				TookDamage(id, evt.Info.Type, evt.Info.Amount);
			}
		}

		private void OnEntityDied(EntityDiedEvent evt)
		{
			if (evt.Info.Offender == EntityUtils.GetLocalPlayer())
			{
				Destroyed(id, evt.Info.Type);
			}

			// The respawn happens whoever caused the death. The new copy gets the same id, parent,
			// position and rotation, and Prefab loads the weak resource.
			if (prefab != null)
			{
				ServiceLocator.Instance.Get<StaticVehicleSpawnService>()
					.Spawn(id, Prefab, transform.parent, transform.position, transform.rotation);
			}
		}
	}
}
