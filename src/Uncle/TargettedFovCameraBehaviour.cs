/*
 * Places the camera at a locator transform, aimed at an optional target locator or else using the
 * locator's rotation, with field of view taken from another locator's local height. When lerpSpeed
 * is positive, each result is blended from the previous call's result.
 */
using UnityEngine;

namespace Uncle
{
	public class TargettedFovCameraBehaviour : Sticky.Utils.CameraBehaviour
	{
		[SerializeField]
		Transform cameraLocator;
		
		[SerializeField]
		Transform targetLocator;
		
		[SerializeField]
		Transform fovLocator;
		
		/// <summary>
		/// Converts the fov locator's local y into degrees, so 0.06 with 1000 gives 60.
		/// </summary>
		[SerializeField]
		float fovScale = 1000f;
		
		/// <summary>
		/// Controlss the interpolation speed between positioning/rotation values.
		/// Set to -1 to disable interpolation.
		/// </summary>
		[SerializeField]
		float lerpSpeed = -1f;
		
		/// <summary>
		/// The last returned pose; its set flags gate the blending below.
		/// </summary>
		CameraPositioning prevPositioning;
		
		public Transform CameraLocator { get { return cameraLocator; } set { cameraLocator = value; } }
		
		public Transform TargetLocator { get { return targetLocator; } set { targetLocator = value; } }
		
		public Transform FovLocator { get { return fovLocator; } set { fovLocator = value; } }
		
		public float FovScale { get { return fovScale; } set { fovScale = value; } }
		
		public float LerpSpeed { get { return lerpSpeed; } set { lerpSpeed = value; } }
		
		public override CameraPositioning GetPositionAndOrientation(CameraPositioning currentPositioning)
		{
			// With no locator, the input passes through and the stored pose is not updated.
			if (CameraLocator == null)
			{
				return currentPositioning;
			}
			
			currentPositioning.position = CameraLocator.position;
			
			currentPositioning.rotation = TargetLocator == null
				? CameraLocator.rotation
				: Quaternion.LookRotation(TargetLocator.position - CameraLocator.position);
			
			if (FovLocator != null)
			{
				currentPositioning.fieldOfView = FovLocator.localPosition.y * fovScale;
			}
			
			if (lerpSpeed > 0f)
			{
				// For example, a 0.016 s frame at speed 5 moves 8% of the way from the previous
				// pose.
				float tInc = Time.deltaTime * lerpSpeed;
				
				if (prevPositioning.positionWasSet)
				{
					currentPositioning.position = Vector3.Lerp(prevPositioning.position, currentPositioning.position, tInc);
				}
				
				if (prevPositioning.rotationWasSet)
				{
					currentPositioning.rotation = Quaternion.Slerp(prevPositioning.rotation, currentPositioning.rotation, tInc);
				}
				
				// Field of view blends only when both poses have one set.
				if (prevPositioning.fieldOfViewWasSet && currentPositioning.fieldOfViewWasSet)
				{
					currentPositioning.fieldOfView = Mathf.Lerp(prevPositioning.fieldOfView, currentPositioning.fieldOfView, tInc);
				}
			}
			
			// Stored even without blending, so enabling lerpSpeed later blends from the latest
			// pose.
			prevPositioning = currentPositioning;
			
			return currentPositioning;
		}
	}
}
