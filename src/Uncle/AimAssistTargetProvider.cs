/*
 * Picks an aim-assist target by scanning every entity on each call. It keeps only those with a
 * target tag that lie within range and within angle degrees of the direction, and returns the
 * closest. The last result is kept only to draw it as a gizmo, and Dispose clears it.
 */
using System;
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// Finds the nearest entity with one of the target tags within range and within the angle around a direction.
	/// </summary>
	[Serializable]
	public class AimAssistTargetProvider : IDisposable
	{
		[SerializeField]
		private string[] targetTags = new string[] { EntityUtils.ENEMY_TAG };

		[SerializeField]
		private float range = 2.5f;

		[SerializeField]
		private float angle = 45f;

		private Transform lastTarget;

		public Transform FindTarget(Vector3 origin, Vector3 direction)
		{
			Transform target = null;
			// Starting from range as the best distance folds the range check and the
			// closest-so-far check into one comparison; with <=, an equally distant entity found
			// later wins.
			float targetDistance = range;

			foreach (var entity in Entity.AllEntities)
			{
				if (!IsPotentialTarget(entity))
				{
					continue;
				}

				Vector3 toEntity = entity.transform.position - origin;
				float distance = toEntity.magnitude;
				// Vector3.Angle is unsigned, 0 to 180, so angle is a half-width: 45 accepts a cone
				// 90 degrees wide.
				if (distance <= targetDistance && Vector3.Angle(direction, toEntity) <= angle)
				{
					target = entity.transform;
					targetDistance = distance;
				}
			}

			lastTarget = target;
			return target;
		}

		public bool IsPotentialTarget(Entity entity)
		{
			if (entity == null)
			{
				return false;
			}

			foreach (var tag in targetTags)
			{
				if (entity.HasTag(tag))
				{
					return true;
				}
			}

			return false;
		}

		public void DrawGizmos(Matrix4x4 matrix)
		{
			Gizmos.matrix = matrix;
			GizmosUtils.DrawArcXZ(Vector3.zero, Vector3.forward * range, angle / 180f);
			Gizmos.matrix = Matrix4x4.identity;

			if (lastTarget != null)
			{
				Gizmos.DrawLine(matrix.MultiplyPoint3x4(Vector3.zero), lastTarget.position);
			}
		}

		public void Dispose()
		{
			lastTarget = null;
		}
	}
}
