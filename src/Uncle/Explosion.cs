/*
 * Runs a blast that grows from minRadius to maxRadius over its duration, starting as soon as the
 * object starts. It first sends a camera shake whose strength falls off with distance from the
 * main camera. Each frame it damages entities whose Damageable colliders fall in the current
 * sphere and pushes loose rigidbodies. Each collider is handled once, and each entity is damaged
 * once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sticky.Utils;

namespace Uncle
{
	public class Explosion : MonoBehaviour
	{
		[SerializeField] AnimationCurve shakeCurve;
		
		Transform _trans;
		Transform trans
		{
			get
			{
				if (_trans == null)
				{
					_trans = transform;
				}
				return _trans;
			}
		}

		float radius;
		[SerializeField] private float minRadius = 1f;
		[SerializeField] private float maxRadius = 5f;
		[SerializeField] private float centerDamage = 1f;
		[SerializeField] private float edgeDamage = 0.1f;
		[SerializeField] private float duration = 2f;
		[SerializeField] private float shakeMinRadius = 10f;
		[SerializeField] private float shakeRadius = 60f;

		/// <summary>
		/// Colliders already handled, so a collider stays untouched in later frames as the sphere
		/// grows.
		/// </summary>
		private List<Collider> processedColliders = new List<Collider>();
		/// <summary>
		/// Entities already damaged, so an entity with several colliders is hit only once.
		/// </summary>
		private List<Entity> processedEntities = new List<Entity>();

		protected void Start()
		{
			StartCoroutine("Explode");
		}

		IEnumerator Explode()
		{
			// Shake is full within shakeMinRadius of the camera and zero beyond shakeRadius. For
			// example, at 35 units, (35-10)/(60-10) = 0.5, so the intensity is 0.5.
			float intensity = 1f - Mathf.Clamp((Vector3.Distance(trans.position, Camera.main.transform.position) - shakeMinRadius) / (shakeRadius - shakeMinRadius), 0f, 1f);

			GlobalEvents.Invoke(new CameraShakeEvent(shakeCurve, intensity, 180f));

			Timer t = new Timer(duration);
			while (t)
			{
				// The radius grows from minRadius to maxRadius as the timer's progress advances.
				radius = Mathf.Lerp(minRadius, maxRadius, t.progress);
				Collider[] hitColliders = Physics.OverlapSphere(trans.position, radius);

				for (int i = 0; i < hitColliders.Length; i++)
				{
					if (hitColliders[i] != null && !processedColliders.Contains(hitColliders[i]))
					{
						Damageable victim = hitColliders[i].GetComponent<Damageable>();
						if (victim != null)
						{
							if (processedEntities.Contains(victim.Owner) == false)
							{
								// Damage falls linearly with distance past minRadius, and Lerp
								// clamps the fraction. For example, at 3 units, (3-1)/(5-1) = 0.5
								// gives a damage of 0.55 between 1 and 0.1.
								Debug.Log("victim was: " + victim.Owner.gameObject.name + "hit victim did damage of: " + Mathf.Lerp(centerDamage, edgeDamage, (Vector3.Distance(trans.position, hitColliders[i].transform.position) - minRadius) / (maxRadius - minRadius)));
								DamageInfo damageInfo = new DamageInfo(GetComponent<Entity>(), victim.Owner, DamageType.Explosion, Mathf.Lerp(centerDamage, edgeDamage, (Vector3.Distance(trans.position, hitColliders[i].transform.position) - minRadius) / (maxRadius - minRadius)), hitColliders[i].transform.position, Vector3.up);
								victim.TakeDamage(damageInfo);
								processedEntities.Add(victim.Owner);
							}
						}
						else
						{
							// Colliders without a Damageable get a physical push if they have a
							// rigidbody.
							if (hitColliders[i].attachedRigidbody != null)
							{
								hitColliders[i].attachedRigidbody.AddExplosionForce(5000f, trans.position, maxRadius, 0.5f);
							}
						}
						processedColliders.Add(hitColliders[i]);

					}

				}
				yield return null;
			}
		}
	}
}
