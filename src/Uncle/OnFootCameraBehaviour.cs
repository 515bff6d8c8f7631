/*
 * Builds a third-person camera pose around the local player. Update keeps searching for the player
 * until a target is cached. GetPositionAndOrientation then blends shoulder offsets by combat and
 * stealth state, turns look input into accumulated yaw and pitch, and places the camera around a
 * pivot beside the target. Last, it pushes the camera off floors and walls. Scope events and scope
 * transitions both shift the same yaw and pitch fields, and rotation is eased from the main
 * camera's current rotation on each call.
 */
using UnityEngine;
using Sticky.Utils;

namespace Uncle
{
	/// <summary>
	/// Camera behaviour that positions the camera behind the local player.
	/// </summary>
	public class OnFootCameraBehaviour : PlayerCameraBehaviour
	{
		/// <summary>
		/// Holds look limits as min/max pairs; the y pair bounds pitch, in degrees, for rotationY.
		/// </summary>
		[System.Serializable]
		private class Constraint
		{
			[SerializeField]
			internal Vector2 x;
			
			[SerializeField]
			internal Vector2 y;
		}
		
		[SerializeField]
		private Constraint constraint;
		
		/// <summary>
		/// The six offsets form a grid: lowered versus raised (stealth Height) and normal versus
		/// zoomed (combat ZoomLevel), with the scoped pair replacing the zoom blend; x shifts the
		/// pivot sideways, y and z place the camera relative to it.
		/// </summary>
		[SerializeField]
		private Vector3 positionOffset;
		
		[SerializeField]
		private Vector3 zoomedPositionOffset;
		
		[SerializeField]
		private Vector3 loweredPositionOffset;
		
		[SerializeField]
		private Vector3 loweredZoomedPositionOffset;
		
		[SerializeField]
		private Vector3 scopedPositionOffset;
		
		[SerializeField]
		private Vector3 loweredScopedPositionOffset;
		
		/// <summary>
		/// Scales both look-sensitivity axes while IsScoped is true.
		/// </summary>
		[SerializeField]
		private float scopedSensitivityMultiplier = 0.6f;
		
		/// <summary>
		/// Added to yaw and subtracted from pitch when a scope activates, then reversed on
		/// deactivation.
		/// </summary>
		[SerializeField]
		private Vector3 scopeZoomOffset;
		
		/// <summary>
		/// Applied to yaw and pitch when IsScoped flips: added on entering, subtracted on leaving.
		/// </summary>
		[SerializeField]
		private Vector2 scopedRotationOffset;
		
		/// <summary>
		/// Multiplied by deltaTime to give the per-frame lerp factor for ZoomLevel and Height; with
		/// 5 and a 0.02 s frame, each value moves 10% of the remaining way.
		/// </summary>
		[SerializeField]
		private float positionSmoothing;
		
		[SerializeField]
		private float collissionCheckOffset;
		
		/// <summary>
		/// Height above the ray origin that the camera is pulled toward when a wall hit is close to
		/// the target.
		/// </summary>
		[SerializeField]
		private float collisionCameraHeight;
		
		/// <summary>
		/// Extra pitch, in degrees, added at the closest wall hits and faded out by heightCurve.
		/// </summary>
		[SerializeField]
		private float collisionCameraAngle;
		
		[SerializeField]
		private LayerMaskAsset obstructingLayers;
		
		/// <summary>
		/// Maps the wall hit's distance, as a 0 to 1 fraction of the ray length, to a blend: 0
		/// applies the full collision height and angle, 1 keeps the camera's own.
		/// </summary>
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
		
		/// <summary>
		/// How far the camera is pushed off a wall along the hit normal, in the horizontal plane
		/// only.
		/// </summary>
		[SerializeField]
		private float sideClippingDistance;
		
		[SerializeField]
		private float sphereCastSize = 0.4f;
		
		[SerializeField]
		private float fov = 60f;
		
		private Quaternion currentRotation;
		/// <summary>
		/// Pitch and yaw in degrees, accumulated from input and scope offsets; only pitch is
		/// clamped, so yaw can grow past 360.
		/// </summary>
		private float rotationY;
		private float rotationX = 90f;
		
		private EntityCombatController playerController;
		private WeaponScope activeScope;
		private Transform cameraTransform;
		/// <summary>
		/// IsScoped as of the previous pose call, used to detect scope transitions.
		/// </summary>
		private bool wasScoped;
		
		/// <summary>
		/// The target to follow, it can be <b>null</b> if there is no entity to follow
		/// (streaming in/resurrecting/in menu)
		/// </summary>
		public Transform Target { get; private set; }
		
		/// <summary>
		/// Gets the zoom level.
		/// </summary>
		/// <value>The zoom level.</value>
		public float ZoomLevel { get; private set; }
		
		/// <summary>
		/// Gets the height.
		/// </summary>
		/// <value>The height.</value>
		public float Height { get; private set; }
		
		/// <summary>
		/// Gets a value indicating whether this camera is zoomed in.
		/// </summary>
		/// <value><c>true</c> if this instance is scoped; otherwise, <c>false</c>.</value>
		public bool IsScoped { get { return activeScope != null && activeScope.WeaponId != -1; } }
		
		/// <summary>
		/// Gets the current position of the camera.
		/// </summary>
		/// <value>The current position.</value>
		private Vector3 CurrentCameraPosition
		{
			get
			{
				// Camera.main is queried only while nothing is cached; with no main camera this
				// returns the origin.
				if (cameraTransform == null && Camera.main != null)
				{
					cameraTransform = Camera.main.transform;
				}
				
				if (cameraTransform != null)
				{
					return cameraTransform.position;
				}
				
				return Vector3.zero;
			}
		}
		
		/// <summary>
		/// Gets the current rotation of the camera.
		/// </summary>
		/// <value>The current rotation.</value>
		private Quaternion CurrentCameraRotation
		{
			get
			{
				if (cameraTransform == null && Camera.main != null)
				{
					cameraTransform = Camera.main.transform;
				}
				
				if (cameraTransform != null)
				{
					return cameraTransform.rotation;
				}
				
				// Same lazy lookup as the position, falling back to the identity rotation.
				return Quaternion.identity;
			}
		}
		
		/// <summary>
		/// Raises the enable event.
		/// </summary>
		protected void OnEnable()
		{
			GlobalEvents.Subscribe<ScopeActivatedEvent>(OnScopeActivatedEvent);
			GlobalEvents.Subscribe<ScopeDeactivatedEvent>(OnScopeDeactivatedEvent);
		}
		
		/// <summary>
		/// Raises the disable event.
		/// </summary>
		protected void OnDisable()
		{
			GlobalEvents.Unsubscribe<ScopeActivatedEvent>(OnScopeActivatedEvent);
			GlobalEvents.Unsubscribe<ScopeDeactivatedEvent>(OnScopeDeactivatedEvent);
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		protected void Update()
		{
			// Retries finding the local player, doing nothing once a target is cached.
			FindTarget();
		}
		
		/// <summary>
		/// Gets the position and orientation.
		/// </summary>
		/// <returns>The position and orientation.</returns>
		public override CameraPositioning GetPositionAndOrientation(CameraPositioning currentPositioning)
		{
			// Without a target, the incoming position and rotation pass through and only the field
			// of view is set.
			if (Target != null)
			{
				bool isScoped = IsScoped;
				// True on the first call after IsScoped changes in either direction.
				bool scopeChanged = wasScoped != isScoped;
				wasScoped = isScoped;
				
				Options.InvertCamera invert = Options.Manager.Get<Options.InvertCamera>();
				Options.CameraSensitivity sensitivity = Options.Manager.Get<Options.CameraSensitivity>();
				
				// Per-axis degrees per unit of look input at the chosen sensitivity; while scoped,
				// a template of (2, 1.5) with multiplier 0.6 becomes (1.2, 0.9).
				Vector2 cameraTemplate = CameraSensitivityControl.Get("foot").Get(sensitivity.Value) * (isScoped ? scopedSensitivityMultiplier : 1f);
				int invertMultiplier = invert.Value ? -1 : 1;
				
				float positionDelta = Time.deltaTime * positionSmoothing;
				// ZoomLevel eases toward 1 in combat and 0 otherwise; Height eases toward 0 in
				// stealth and 1 otherwise.
				ZoomLevel = Mathf.Lerp(ZoomLevel, playerController.InCombat ? 1f : 0f, positionDelta);
				Height = Mathf.Lerp(Height, playerController.InStealth ? 0f : 1f, positionDelta);
				
				// Scoped offsets bypass the zoom blend; Height then picks between lowered and
				// raised, so Height 0.5 gives the midpoint.
				Vector3 loweredPositionOffset = isScoped ? loweredScopedPositionOffset : Vector3.Lerp(this.loweredPositionOffset, this.loweredZoomedPositionOffset, ZoomLevel);
				Vector3 raisedPositionOffset = isScoped ? scopedPositionOffset : Vector3.Lerp(this.positionOffset, this.zoomedPositionOffset, ZoomLevel);
				Vector3 positionOffset = Vector3.Lerp(loweredPositionOffset, raisedPositionOffset, Height);
				
				// The pivot sits beside the target along the camera's right, taken from the
				// rotation left by the previous call.
				Vector3 raycastPosition = Target.position + (Trans.right * positionOffset.x);
				Trans.position = Vector3.Lerp(Trans.position, raycastPosition, positionDelta);
				
				// Scaling by timeScale freezes look input while time is paused.
				Vector2 lookAxis = Controls.LookAxis * Time.timeScale;
				
				rotationX += lookAxis.x * cameraTemplate.x;
				// Positive vertical input lowers pitch unless inverted, when the multiplier of -1
				// flips it.
				rotationY -= (lookAxis.y * cameraTemplate.y) * invertMultiplier;
				
				// Entering and leaving the scope apply equal and opposite offsets, so a full round
				// trip leaves aim unchanged.
				if (scopeChanged)
				{
					rotationX += isScoped ? scopedRotationOffset.x : -scopedRotationOffset.x;
					rotationY += isScoped ? scopedRotationOffset.y : -scopedRotationOffset.y;
				}
				
				rotationY = Mathf.Clamp(rotationY, constraint.y.x, constraint.y.y);
				
				// Eases from the main camera's actual rotation; at 60 fps the factor is about
				// 0.983, so it nearly snaps, and lower frame rates lag more.
				Trans.rotation = Quaternion.Lerp(
					CurrentCameraRotation,
					Quaternion.Euler(rotationY, rotationX, 0f),
					Mathf.Clamp01(1f - Time.smoothDeltaTime));
				
				// Places the camera at the offset's y and z, rotated around the pivot; x was
				// already applied to the pivot.
				Trans.position = Trans.rotation * new Vector3(0, positionOffset.y, positionOffset.z) + raycastPosition;
				
				// The floor pass runs first, so the wall pass wins where both move the camera.
				PreventFloorClipping();
				PreventWallClipping(Target.position, positionOffset);
				
				currentPositioning.position = Trans.position;
				currentPositioning.rotation = Trans.rotation;
			}
			
			// Uses the held scope's field of view whenever a scope object is set, even without a
			// target.
			currentPositioning.fieldOfView = activeScope == null ? fov : activeScope.FieldOfView;
			
			return currentPositioning;
		}
		
		/// <summary>
		/// Casts down from the camera plus floorRayOffset; a camera at or below the hit height plus
		/// floorPushOffset is raised to that height, e.g. a hit at 2 with offset 0.3 lifts a camera
		/// at 2.1 to 2.3.
		/// </summary>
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
			// Only the offset's height raises the ray origin; its sideways x is not applied here.
			raycastPosition.y += raycastOffset.y;
			
			Vector3 raycastDelta = Trans.position - raycastPosition;
			Ray ray = new Ray(raycastPosition, raycastDelta);
			RaycastHit hit;
			
			// Length comes from the offset's magnitude plus the check margin, not from the current
			// camera distance.
			float rayLength = raycastOffset.magnitude + collissionCheckOffset;
			
			// The sphere cast runs only when the thin ray misses; hit holds whichever result
			// succeeded.
			if (Physics.Raycast(ray, out hit, rayLength, obstructingLayers.LayerMask.value) ||
				Physics.SphereCast(ray, sphereCastSize, out hit, rayLength, obstructingLayers.LayerMask.value))
			{
				Vector3 newPosition = Trans.position;
				newPosition.x = hit.point.x + (sideClippingDistance * hit.normal.x);
				newPosition.z = hit.point.z + (sideClippingDistance * hit.normal.z);
				
				float hitDist = Vector3.Distance(raycastPosition, hit.point);
				// A hit 1 unit away on a 4-unit ray gives 0.25 for heightCurve.
				float normalizedDist = hitDist / rayLength;
				float blendScale = heightCurve.Evaluate(normalizedDist);
				
				newPosition.y = Mathf.Lerp(raycastPosition.y + collisionCameraHeight, Trans.position.y, blendScale);
				
				Vector3 eulerAngle = Trans.eulerAngles;
				eulerAngle.x += Mathf.Lerp(collisionCameraAngle, 0f, blendScale);
				Trans.eulerAngles = eulerAngle;
				
				Trans.position = newPosition;
			}
		}
		
		private void FindTarget()
		{
			// Caches the player and its combat controller once; the pose code reads InCombat and
			// InStealth from that controller.
			if (Target == null)
			{
				Entity entity = EntityUtils.GetLocalPlayer();
				
				if (entity != null)
				{
					Target = entity.transform;
					playerController = entity.GetComponentInChildren<EntityCombatController>();
				}
			}
		}
		
		/// <summary>
		/// Called when a scope is activated
		/// </summary>
		/// <param name="evt">Evt.</param>
		private void OnScopeActivatedEvent(ScopeActivatedEvent evt)
		{
			activeScope = evt.Scope;
			rotationY -= scopeZoomOffset.y;
			rotationX += scopeZoomOffset.x;
		}
		
		/// <summary>
		/// Called when a scope is deactivated.
		/// </summary>
		/// <param name="evt">Evt.</param>
		private void OnScopeDeactivatedEvent(ScopeDeactivatedEvent evt)
		{
			// Reverses the shift only when a scope was held, so an unmatched deactivation leaves
			// aim alone.
			if (activeScope != null)
			{
				rotationY += scopeZoomOffset.y;
				rotationX -= scopeZoomOffset.x;
			}
			
			activeScope = null;
		}
	}
}
