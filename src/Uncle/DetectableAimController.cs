/*
 * Aims at whatever the suspicion controller is interested in, but only while the visuals'
 * raycaster can see part of it through the line-of-fire mask.
 */
using UnityEngine;

namespace Uncle
{
	public class DetectableAimController : AimController
	{
		[SerializeField]
		private LayerMaskAsset lineOfFireLayerMask;

		private Sticky.Utils.Entity owner;
		private SuspicionController suspicionController;
		private Visuals visuals;

		public override Transform Target
		{
			get
			{
				if (suspicionController.DetectableOfInterest == null)
				{
					return null;
				}

				var detectable = suspicionController.DetectableOfInterest;
				var sightDetails = visuals.Raycaster.GetSightDetails(detectable, lineOfFireLayerMask);
				// The first visible point becomes the target. With no visible points there is no
				// target, and the base falls back to aiming forward.
				return sightDetails.VisiblePoints.Count <= 0 ? null : sightDetails.VisiblePoints[0];
			}
		}

		protected void Awake()
		{
			// The owner is found through the parents, and the suspicion controller and visuals are
			// found under the owner.
			owner = GetComponentInParent<Sticky.Utils.Entity>();
			suspicionController = owner.GetComponentInChildren<SuspicionController>();
			visuals = owner.GetComponentInChildren<Visuals>();
		}

		protected void OnDrawGizmos()
		{
			// The references are only assigned in Awake during play, which is why the gizmo is
			// skipped in edit mode.
			if (!Application.isPlaying)
			{
				return;
			}

			Gizmos.color = new Color(0f, 0f, 1f, 0.5f);
			Gizmos.DrawSphere(AimPosition, 0.1f);
		}
	}
}
