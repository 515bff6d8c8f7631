using UnityEngine;
using UnityEngine.Serialization;
using System;
using Sticky.Utils;

namespace Uncle
{
	/// <summary>
	/// Camera behaviour that positions the camera behind the local players vehicle.
	/// </summary>
	public class InVehicleCameraBehaviour : PlayerCameraBehaviour
	{
		[Serializable]
		protected class CameraState
		{
			/// <summary>
			/// The distance to the target position.
			/// </summary>
			public float distance = 3f;
			
			/// <summary>
			/// The elevation from the target position.
			/// </summary>
			public float height = 2f;
			
			/// <summary>
			/// The orientation offset vector.
			/// </summary>
			public Vector3 orientation = Vector3.zero;
			
			/// <summary>
			/// The FOV at this location.
			/// </summary>
			public float fov = 60f;
			
			/// <summary>
			/// Initializes a new instance of the <see cref="Uncle.InVehicleCameraBehaviour.CameraState"/> class.
			/// </summary>
			/// <param name="distance">The distance to the vehicle.</param>
			/// <param name="height">The height of the camera.</param>
			/// <param name="orientation">The orientation.</param>
			/// <param name="fov">The FOV.</param>
			public CameraState(float distance, float height, Vector3 orientation, float fov)
			{
				this.distance = distance;
				this.height = height;
				this.orientation = orientation;
				this.fov = fov;
			}
		}
		
		[SerializeField]
		[FormerlySerializedAs("stationaryLocator")]
		private CameraState normalVehicleStationaryLocator;
		
		[SerializeField]
		[FormerlySerializedAs("speedingLocator")]
		private CameraState normalVehicleSpeedingLocator;
		
		[SerializeField]
		private CameraState rockCrawlerStationaryLocator;
		
		[SerializeField]
		private CameraState rockCrawlerSpeedingLocator;
		
		[SerializeField]
		private CameraState truckStationaryLocator;
		
		[SerializeField]
		private CameraState truckSpeedingLocator;
		
		/// <summary>
		/// The speed blending curve. This controls how the camera's offset
		/// from the vehicle is calculated.
		/// </summary>
		[SerializeField]
		private AnimationCurve speedBlendingCurve = new AnimationCurve(
			 new Keyframe(0f, 0f),
			 new Keyframe(0.5f, 1f));
		
		/// <summary>
		/// Controlss the amount of up/down rotation of the camera.
		/// </summary>
		[SerializeField]
		private Vector2 pitchConstraint = new Vector2(-30f, 50f);
		
		/// <summary>
		/// Controlss the amount of left/right rotation of the camera.
		/// </summary>
		[SerializeField]
		private Vector2 yawConstraint = new Vector2(-180f, 180f);
		
		/// <summary>
		/// Controlss the interpolation speed used to rotate the camera towards
		/// the velocity of the vehicle when no manual look is performed.
		/// </summary>
		[SerializeField]
		private float lerpSpeed = 9f;
		
		[SerializeField]
		private float collissionCheckOffset;
		
		[SerializeField]
		private float collisionCameraHeight;
		
		[SerializeField]
		private float collisionCameraAngle;
		
		[SerializeField]
		private Vector3 collisionRayOffset;
		
		[SerializeField]
		private LayerMaskAsset obstructingLayers;
		
		[SerializeField]
		private AnimationCurve heightCurve;
		
		[SerializeField]
		private LayerMaskAsset floorLayers;
		
		[SerializeField]
		private Vector3 floorRayOffset;
		
		[SerializeField]
		private float floorCastingDistance;
		
		[SerializeField]
		private float floorPushOffset;
		
		[SerializeField]
		private float sideClippingDistance;
		
		private InteractiveVehicle vehicle;
		
		private CarEngine engine;
		private CameraState targetPositioning;
		private Vector2 lookOffset;
		private Quaternion currentOrientation;
		private float fov = 60f;
		private float relativeSpeed;
		
		/// <summary>
		/// The target to follow, it can be <b>null</b> if there is no entity to follow
		/// (streaming in/resurrecting/in menu)
		/// </summary>
		public Transform Target { get; private set; }
		
		/// <summary>
		/// Raises the enable event.
		/// </summary>
		protected void OnEnable()
		{
			GlobalEvents.Subscribe<EnterVehicleEvent>(OnEnterVehicleEvent);
			GlobalEvents.Subscribe<ExitVehicleEvent>(OnExitVehicleEvent);
		}
		
		/// <summary>
		/// Raises the disable event.
		/// </summary>
		protected void OnDisable()
		{
			GlobalEvents.Unsubscribe<EnterVehicleEvent>(OnEnterVehicleEvent);
			GlobalEvents.Unsubscribe<ExitVehicleEvent>(OnExitVehicleEvent);
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		protected void Update()
		{
			if (Target == null)
			{
				return;
			}
			
			targetPositioning = GetTargetPositioning();
			
			// Do the lookAxis offset
			if (Controls.LookAxis.sqrMagnitude > 0f)
			{
				lookOffset = GetLookOffset();
				currentOrientation = Quaternion.Euler(lookOffset.y, lookOffset.x, 0f);
			}
			else
			{
				// Do no look input, so just have the camera follow behind the vehicle
				Vector3 move = engine.rigidbody.velocity;
				
				if (move.sqrMagnitude > 0f)
				{
					Quaternion lastRotation = Quaternion.LookRotation(Target.forward);
					currentOrientation = Quaternion.Slerp(currentOrientation, lastRotation, Time.deltaTime * (move.magnitude / lerpSpeed));
				}
				
				lookOffset.x = currentOrientation.eulerAngles.y;
				lookOffset.y = currentOrientation.eulerAngles.x;
			}
			
			Quaternion cameraOrientation = currentOrientation * Quaternion.Euler(targetPositioning.orientation);
			
			Trans.position = (Vector3.up * targetPositioning.height) + Target.position + (cameraOrientation * -Vector3.forward * targetPositioning.distance);
			Trans.rotation = cameraOrientation;
			
			fov = targetPositioning.fov;
		}
		
		/// <summary>
		/// Gets the position and orientation.
		/// </summary>
		/// <returns>The position and orientation.</returns>
		public override Sticky.Utils.CameraBehaviour.CameraPositioning GetPositionAndOrientation(CameraBehaviour.CameraPositioning currentPositioning)
		{
			if (Target != null)
			{
				PreventWallClipping(Target.position, collisionRayOffset);
				PreventFloorClipping();
			}
			
			currentPositioning.position = Trans.position;
			currentPositioning.rotation = Trans.rotation;
			currentPositioning.fieldOfView = fov;
			
			return currentPositioning;
		}
		
		protected CameraState GetTargetPositioning()
		{
			Tuple<CameraState, CameraState> locators = GetCorrectTargetPositioning();
			
			if (locators == null)
			{
				return null;
			}
			
			relativeSpeed = GetRelativeSpeed();
			float blend = speedBlendingCurve.Evaluate(relativeSpeed);
			
			float dist = Mathf.Lerp(locators.Item1.distance, locators.Item2.distance, blend);
			float height = Mathf.Lerp(locators.Item1.height, locators.Item2.height, blend);
			Vector3 offset = Vector3.Lerp(locators.Item1.orientation, locators.Item2.orientation, blend);
			float currentFov = Mathf.Lerp(locators.Item1.fov, locators.Item2.fov, blend);
			
			return new CameraState(dist, height, offset, currentFov);
		}
		
		private Tuple<CameraState, CameraState> GetCorrectTargetPositioning()
		{
			if (vehicle == null)
			{
				return null;
			}
			
			switch (vehicle.Type)
			{
			case InteractiveVehicleType.Normal:
			default:
				return new Tuple<CameraState, CameraState>(normalVehicleStationaryLocator, normalVehicleSpeedingLocator);
			case InteractiveVehicleType.RockCrawler:
				return new Tuple<CameraState, CameraState>(rockCrawlerStationaryLocator, rockCrawlerSpeedingLocator);
			case InteractiveVehicleType.Truck:
				return new Tuple<CameraState, CameraState>(truckStationaryLocator, truckSpeedingLocator);
			}
		}
		
		protected float GetRelativeSpeed()
		{
			Rigidbody body = engine.rigidbody;
			return Vector3.Dot(body.velocity, body.transform.forward) / engine.MaxSpeed;
		}
		
		protected Vector2 GetLookOffset()
		{
			Options.InvertCamera invert = Options.Manager.Get<Options.InvertCamera>();
			Options.CameraSensitivity sensitivity = Options.Manager.Get<Options.CameraSensitivity>();
			
			Vector2 cameraTemplate = CameraSensitivityControl.Get("vehicle").Get(sensitivity.Value);
			int invertMultiplier = invert.Value ? -1 : 1;
			
			Vector2 delta = Controls.LookAxis * Time.timeScale;
			Vector2 offset = lookOffset + new Vector2(delta.x * cameraTemplate.x, delta.y * -cameraTemplate.y * invertMultiplier);
			
			offset.x = Mathf.Clamp(offset.x.Wrap(-180f, 180f), yawConstraint.x, yawConstraint.y);
			offset.y = Mathf.Clamp(offset.y.Wrap(-180f, 180f), pitchConstraint.x, pitchConstraint.y);
			
			return offset;
		}
		
		private void PreventFloorClipping()
		{
			// Prevent clipping the floor by raising the camera when necessary
			Ray ray = new Ray(Trans.position + floorRayOffset, Vector3.down);
			RaycastHit hit;
			
			if (Physics.Raycast(ray, out hit, floorCastingDistance, floorLayers.LayerMask.value))
			{
				if (Trans.position.y <= hit.point.y + floorPushOffset)
				{
					Vector3 cameraPosition = Trans.position;
					cameraPosition.y = hit.point.y + floorPushOffset;
					Trans.position = cameraPosition;
				}
			}
		}
		
		private void PreventWallClipping(Vector3 raycastPosition, Vector3 raycastOffset)
		{
			raycastPosition += raycastOffset;
			
			Vector3 raycastDelta = Trans.position - raycastPosition;
			Ray ray = new Ray(raycastPosition, raycastDelta);
			RaycastHit hit;
			
			float rayLength = raycastDelta.magnitude + collissionCheckOffset;
			
			if (Physics.Raycast(ray, out hit, rayLength, obstructingLayers.LayerMask.value))
			{
				Vector3 newPosition = Trans.position;
				newPosition.x = hit.point.x + (sideClippingDistance * hit.normal.x);
				newPosition.z = hit.point.z + (sideClippingDistance * hit.normal.z);
				
				float hitDist = Vector3.Distance(raycastPosition, hit.point);
				float normalizedDist = hitDist / rayLength;
				float blendScale = heightCurve.Evaluate(normalizedDist);
				
				newPosition.y = Mathf.Lerp(raycastPosition.y + collisionCameraHeight, Trans.position.y, blendScale);
				
				Vector3 eulerAngle = Trans.eulerAngles;
				eulerAngle.x += Mathf.Lerp(collisionCameraAngle, 0f, blendScale);
				Trans.eulerAngles = eulerAngle;
				
				Trans.position = newPosition;
			}
		}
		
		private void OnEnterVehicleEvent(EnterVehicleEvent evt)
		{
			if (EntityUtils.IsPlayer(evt.Passenger))
			{
				CarEngine e = evt.Vehicle.GetComponentInChildren<CarEngine>();
				if (e != null)
				{
					vehicle = evt.Vehicle;
					engine = e;
					Target = vehicle.transform;
					currentOrientation = Quaternion.LookRotation(Target.forward);
					lookOffset = Vector2.zero;
				}
			}
		}
		
		private void OnExitVehicleEvent(ExitVehicleEvent evt)
		{
			if (EntityUtils.IsPlayer(evt.Passenger))
			{
				vehicle = null;
				engine = null;
				Target = null;
			}
		}
	}
}
