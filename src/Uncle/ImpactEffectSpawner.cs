/*
 * Spawns a hit effect at each impact point, facing along the surface normal. The prefab is chosen
 * by the struck collider's tag.
 */
using System;
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	public class ImpactEffectSpawner : MonoBehaviour
	{
		[SerializeField] private ImpactEffect[] effects;

		protected void OnEnable()
		{
			GlobalEvents.Subscribe<ImpactEvent>(OnImpactEvent);
		}

		protected void OnDisable()
		{
			GlobalEvents.Unsubscribe<ImpactEvent>(OnImpactEvent);
		}

		private void OnImpactEvent(ImpactEvent evt)
		{
			try
			{
				// Any exception from the lookup or the spawn, such as an empty effects array, is
				// caught, and that impact gets no effect.
				GameObject prefab = GetPrefab(evt.collider.tag);
				if ( prefab != null)
				{
					ContextService.Instantiate(prefab, evt.point, Quaternion.LookRotation(evt.normal));
				}
			}
			catch { }
		}

		/// <summary>
		/// Tags match case-insensitively; when no tag matches, the first entry is the fallback.
		/// </summary>
		private GameObject GetPrefab(string tag)
		{
			foreach (var effect in effects)
			{
				if (effect.tag.Equals(tag, StringComparison.InvariantCultureIgnoreCase))
				{
					return effect.effectPrefab;
				}
			}

			return effects[0].effectPrefab;
		}

		[Serializable]
		protected class ImpactEffect
		{
			public string tag;
			public GameObject effectPrefab;
		}
	}
}
