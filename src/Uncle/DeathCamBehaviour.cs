using UnityEngine;
using Sticky.Utils;

namespace Uncle
{
	public class DeathCamBehaviour : CameraBehaviour
	{
		[SerializeField]
		private float height = 10f;
		
		/// <summary>
		/// Rotation offset applied to the look rotation.
		/// </summary>
		private Vector3 rotationOffset = new Vector3(0, 0, 0);
		
		/// <summary>
		/// Field of view.
		/// </summary>
		[SerializeField]
		private float fieldOfView = 70f;
		
		/// <summary>
		/// Current target position.
		/// </summary>
		private Vector3 targetPosition;
		
		/// <summary>
		/// Current target rotation.
		/// </summary>
		private Quaternion targetRotation;
		
		/// <summary>
		/// Raises the enable event.
		/// </summary>
		protected void OnEnable()
		{
			GlobalEvents.Subscribe<EntityDiedEvent>(OnEntityDiedEvent);
		}
		
		/// <summary>
		/// Raises the disable event.
		/// </summary>
		protected void OnDisable()
		{
			GlobalEvents.Unsubscribe<EntityDiedEvent>(OnEntityDiedEvent);
		}
		
		/// <summary>
		/// Get the position and orientation of the camera.
		/// </summary>
		/// <returns> The position and orientation of the camera </returns>
		public override CameraPositioning GetPositionAndOrientation(CameraPositioning currentPositioning)
		{
			currentPositioning.position = targetPosition;
			currentPositioning.rotation = targetRotation;
			currentPositioning.fieldOfView = fieldOfView;
			
			return currentPositioning;
		}
		
		private void OnEntityDiedEvent(EntityDiedEvent evt)
		{
			if (EntityUtils.IsPlayer(evt.Info.Victim))
			{
				Transform cameraTransform = Camera.main.transform;
				Transform victimTransform = evt.Info.Victim.transform;
				Quaternion deathCamLookRotation = Quaternion.LookRotation(
					Vector3.down,
					(victimTransform.position - cameraTransform.position).FlattenY());
				
				targetPosition = victimTransform.position + (Vector3.up * height);
				targetRotation = Quaternion.Euler(rotationOffset) * deathCamLookRotation;
			}
		}
	}
}
