/*
 * Holds the currently enabled escape points and picks the one whose direction from the enemy
 * points furthest away from the player.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Uncle
{
	public class EscapePointProvider : Sticky.Utils.Services.IService
	{
		private List<EscapePoint> escapePoints = new List<EscapePoint>();

		public void Register(EscapePoint point)
		{
			escapePoints.Add(point);
		}

		public void Unregister(EscapePoint point)
		{
			escapePoints.Remove(point);
		}

		/// <summary>
		/// Picks the point with the lowest dot product between the enemy-to-player and
		/// enemy-to-point directions. For example, a point directly opposite the player scores -1
		/// and beats a point at a right angle, which scores 0. Returns Vector3.zero when no points
		/// are registered.
		/// </summary>
		public Vector3 GetBestEscapePoint(Vector3 playerPos, Vector3 enemyPos)
		{
			if (escapePoints.Count == 0)
			{
				return Vector3.zero;
			}

			float bestDot = float.MaxValue;
			var dirPlayer = (playerPos - enemyPos).normalized;
			EscapePoint escapePoint = null;

			for (var i = 0; i < escapePoints.Count; i++)
			{
				var dirEscapePoint = (escapePoints[i].Position - enemyPos).normalized;
				var dot = Vector3.Dot(dirPlayer, dirEscapePoint);
				if (dot < bestDot)
				{
					bestDot = dot;
					escapePoint = escapePoints[i];
				}
			}

			return escapePoint.Position;
		}
	}
}
