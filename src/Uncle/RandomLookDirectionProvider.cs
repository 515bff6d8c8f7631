/*
 * Returns a direction rotated about the world up axis away from a given forward. It alternates
 * left and right on each GenerateRandomForward call, starting on a random side.
 */
using AI;
using UnityEngine;

namespace Uncle
{
	public class RandomLookDirectionProvider : TargetProvider
	{
		[SerializeField]
		private int minAngle = 10;

		[SerializeField]
		private int maxAngle = 45;

		private Quaternion randomRotation;
		private Vector3 aroundForward;

		public override Vector3? Target
		{
			get
			{
				return randomRotation * aroundForward;
			}
		}

		private bool positive;

		public void GenerateRandomForward(Vector3 aroundForward)
		{
			this.aroundForward = aroundForward;
			// The int overload of Random.Range excludes the maximum, so with the defaults the
			// angle is 10 to 44 degrees.
			var angle = Random.Range(minAngle, maxAngle);

			if (!positive)
				angle = -angle;

			randomRotation = Quaternion.AngleAxis(angle, Vector3.up);

			positive = !positive;
		}

		protected void Awake()
		{
			positive = Random.value > 0.5f;
		}
	}
}
