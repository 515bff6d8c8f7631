using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// Turns the damage its entity takes into EntityDamagedEvent (on the entity) and, once it runs out,
	/// EntityDiedEvent (on the entity and globally). Full again whenever the entity is enabled.
	/// </summary>
	public class Health : MonoBehaviour
	{
		[SerializeField]
		private float maxHealth = 100f;

		[SerializeField]
		private bool destroyOnDeath;

		private Entity owner;
		private float health;

		protected void Awake()
		{
			owner = GetComponentInParent<Entity>();
		}

		protected void OnEnable()
		{
			health = maxHealth;
			owner.Events.Subscribe<TakeDamageEvent>(OnTakeDamage);
		}

		protected void OnDisable()
		{
			owner.Events.Unsubscribe<TakeDamageEvent>(OnTakeDamage);
		}

		private void OnTakeDamage(TakeDamageEvent evt)
		{
			if (health <= 0f)
			{
				return;
			}

			health -= evt.Info.Amount;
			owner.Events.Invoke(new EntityDamagedEvent(evt.Info));

			if (health <= 0f)
			{
				var died = new EntityDiedEvent(evt.Info);
				owner.Events.Invoke(died);
				GlobalEvents.Invoke(died);

				if (destroyOnDeath)
				{
					Destroy(owner.gameObject);
				}
			}
		}
	}
}
