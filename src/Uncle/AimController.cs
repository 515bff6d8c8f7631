/*
 * Turns where the character aims into two animator angles every frame. Subclasses supply Target,
 * and may override AimPosition, before base Update runs. Update works out a horizontal angle
 * between the facing and the aim direction, both flattened onto the XZ plane, and a vertical angle
 * between the aim direction and its flat form. It then blends both into the animator's
 * AimHorizontal and AimVertical floats and keeps the result in LastAim.
 */
using Sticky.Utils;
using Sticky.Utils.Swizzle;
using UnityEngine;
using Mathf = Sticky.Utils.Math;

namespace Uncle
{
	public abstract class AimController : MonoBehaviour
	{
		public abstract Transform Target { get; }

		public bool HasTarget
		{
			get => Target != null;
		}

		public virtual Vector3 AimPosition
		{
			// With no target, the aim point is one unit ahead of the targeting origin along the
			// transform's forward.
			get => HasTarget ? Target.position : TargetingOrigin + transform.forward;
		}

		public virtual Vector3 AimDirection
		{
			get => AimPosition - TargetingOrigin;
		}

		public Vector2 LastAim { get; private set; }

		[SerializeField]
		private Animator animator;
		[SerializeField]
		private EntityCombatController combatController;

		/// <summary>
		/// The default places the targeting origin 1.6 units above the transform's position.
		/// </summary>
		[SerializeField] protected Vector3 targetingOffset = new Vector3(0, 1.6f, 0);

		protected Vector3 TargetingOrigin => transform.position + targetingOffset;

		protected void Update()
		{
			var aim = CalculateAim();
			UpdateAnimator(aim);
			LastAim = aim;
		}

		private Vector2 CalculateAim()
		{
			// Out of combat the aim is zero, so UpdateAnimator blends both animator angles back
			// toward zero.
			if (!combatController.InCombat)
			{
				return Vector2.zero;
			}

			var aim = Vector2.zero;

			var aimDirection = AimDirection;
			var transformDirection = GetNormalizedDirection2D(transform.forward, Vector2.zero);
			var aimDirection2D = GetNormalizedDirection2D(aimDirection, Vector2.zero);

			// A facing or aim that is straight up or down flattens to a zero vector, and in that
			// case the horizontal angle stays 0.
			if (transformDirection != Vector2.zero && aimDirection2D != Vector2.zero)
			{
				aim.x = Math2D.GetSignedAngle(aimDirection2D, transformDirection);
			}

			var aimXZ = aimDirection.x0z();
			// The cross product is taken with the sign of the aim's height, which sets the normal
			// for the signed vertical angle.
			var normal = Vector3.Cross(aimDirection, aimXZ) * UnityEngine.Mathf.Sign(aimDirection.y);

			aim.y = Mathf.SignedAngle(aimDirection, aimXZ, normal);
			return aim;
		}

		private void UpdateAnimator(Vector2 aim)
		{
			const float speed = 1;

			// Each blend starts from the value already in the animator, so the parameter moves
			// from last frame's value.
			aim.x = Mathf.LerpSignedAngle(animator.GetFloat("AimHorizontal"), aim.x, speed);
			aim.y = Mathf.LerpSignedAngle(animator.GetFloat("AimVertical"), aim.y, speed);

			animator.SetFloat("AimHorizontal", aim.x);
			animator.SetFloat("AimVertical", aim.y);
		}

		private static Vector2 GetNormalizedDirection2D(Vector3 referenceVector, Vector2 defaultValue)
		{
			var vector2 = new Vector2(referenceVector.x, referenceVector.z);
			// A vector with no XZ part returns the default instead of being normalized.
			return vector2 == Vector2.zero ? defaultValue : vector2.normalized;
		}
	}
}
