/*
 * Pushes the rigidbody of any collider on a masked layer away from each surface hit, with a force
 * of 1000 applied at the contact point against the surface normal.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	public class ImpactAddForce : MonoBehaviour
	{
		[SerializeField] protected LayerMask layerMask;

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
			// Layer 8, for example, is tested as bit 1 << 8 = 256 in the mask.
			if (((1 << evt.collider.gameObject.layer) & layerMask) != 0 &&
				evt.collider.attachedRigidbody != null)
			{
				evt.collider.attachedRigidbody.AddForceAtPosition(-Vector3.Normalize(evt.normal) * 1000, evt.point);
			}
		}
	}
}
