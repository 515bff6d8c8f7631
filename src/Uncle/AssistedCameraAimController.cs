/*
 * Aims along the screen crosshair and uses an aim-assist provider to pick a target. Each frame it
 * builds the view ray, asks the provider for a target and chooses an aim point. It then calls the
 * base Update, which reads that point through AimPosition to drive the animator.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	public class AssistedCameraAimController : AimController
	{
		public Ray ViewRay { get; private set; }

		public override Vector3 AimPosition => aim;

		public override Transform Target => target;

		[SerializeField]
		private LayerMaskAsset visibilityMask;
		[SerializeField]
		private AimAssistTargetProvider targetProvider;

		private Vector3 aim;
		private Transform target;

		protected void Update()
		{
			ViewRay = CrosshairManager.GetViewRay();
			// The ray direction is rotated by the inverse of the main camera's local rotation
			// before it is used.
			ViewRay = new Ray(
				ViewRay.origin,
				Quaternion.Inverse(Camera.main.transform.localRotation) * ViewRay.direction
			);

			// Target and aim are both set before base.Update, because the base reads them through
			// AimPosition and Target.
			target = targetProvider.FindTarget(ViewRay.origin, ViewRay.direction);
			aim = CalculateAim(ViewRay, target);

			base.Update();
		}

		protected void OnDestroy()
		{
			// The target provider is disposed together with this component.
			targetProvider.Dispose();
		}

		protected void OnDrawGizmosSelected()
		{
			if (!Camera.main)
			{
				return;
			}

			Gizmos.color = Color.cyan;
			Gizmos.DrawRay(ViewRay.origin, ViewRay.direction * 10000f);

			Gizmos.DrawSphere(AimPosition, 0.15f);

			if (Target != null)
			{
				GizmosUtils.DrawCircleXZ(Target.position, 1f);
			}

			Gizmos.matrix = Camera.main.transform.localToWorldMatrix;
		}

		private Vector3 CalculateAim(Ray viewRay, Transform targetOfInterest)
		{
			// The raycast has no distance limit and only hits layers in the visibility mask.
			if (Physics.Raycast(viewRay, out var hitInfo, Mathf.Infinity, visibilityMask.LayerMask.value))
			{
				// The hit point is used when there is no target, or when the collider belongs to
				// an entity the provider counts as a potential target.
				if (!targetOfInterest || targetProvider.IsPotentialTarget(hitInfo.collider.GetComponentInParent<Entity>()))
				{
					return hitInfo.point;
				}
			}

			// Without a usable hit, the aim is 100 units along the ray, or 1.3 units up the
			// target's own up axis from its position.
			return targetOfInterest == null
				? viewRay.origin + viewRay.direction * 100f
				: targetOfInterest.position + targetOfInterest.up * 1.3f;
		}
	}
}
