/*
 * Turns a world-space element to match the main camera's rotation after the other updates each
 * frame, and enables its Canvas only while it is near the camera. The camera transform is cached
 * in a static field shared by all instances and looked up again only while it is null.
 */
using UnityEngine;

namespace Uncle
{
	public class BillboardUIElement : MonoBehaviour
	{
		private const float UPDATE_DISTANCE = 50.0f;
		private const float UPDATE_ANGLE = 5.0f;
		private static Transform cameraTransform;
		private Canvas canvas;

		protected void LateUpdate()
		{	
			if (cameraTransform == null)
			{
				Camera mainCamera = Camera.main;
				if (mainCamera != null)
				{
					cameraTransform = mainCamera.transform;
				}
			}

			if (cameraTransform != null)
			{
				// The squared distance is compared with 50 * 50 = 2500, so elements within 50
				// units of the camera count as active.
				bool active = Vector3.SqrMagnitude(transform.position - cameraTransform.position) < UPDATE_DISTANCE * UPDATE_DISTANCE;

				if (active)
				{
					transform.rotation = cameraTransform.rotation;
				}

				if (canvas == null)
				{
					canvas = GetComponent<Canvas>();
				}

				if (canvas != null)
				{
					canvas.enabled = active;
				}
			}
		}
	}
}
