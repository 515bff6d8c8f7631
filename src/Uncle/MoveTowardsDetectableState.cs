/*
 * AI state that keeps re-issuing a move order toward the suspicion controller's detectable of
 * interest. It repeats at an interval chosen once per instance, between 0.5 and 0.7 seconds.
 */
using UnityEngine;
using Sticky.Utils.Nodes;

namespace Uncle
{
	[Classification("AI")]
	public class MoveTowardsDetectableState : AI.State
	{
		public const float UPDATE_DELTA_MIN = 0.5f;
		public const float UPDATE_DELTA_MAX = 0.7f;

		[SerializeField]
		private AIMovementController.MovementType movementType;

		private MoveAction moveAction;
		private SuspicionController suspicion;
		/// <summary>
		/// Chosen once in Start, so each instance keeps its own fixed interval.
		/// </summary>
		private float updateDelta;
		private float nextUpdateTime;

		public override void Update()
		{
			base.Update();

			// With no detectable the timer still advances, and the previous move order stays in
			// effect.
			if (Time.time >= nextUpdateTime)
			{
				if (suspicion.DetectableOfInterest != null)
					moveAction.Move(suspicion.DetectableOfInterest.transform.position, movementType);

				nextUpdateTime = Time.time + updateDelta;
			}
		}

		protected override void Start()
		{
			base.Start();
			moveAction = entity.GetComponentInChildren<MoveAction>();
			suspicion = entity.GetComponentInChildren<SuspicionController>();
			updateDelta = Random.Range(UPDATE_DELTA_MIN, UPDATE_DELTA_MAX);
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			// Makes the first Update after activation issue a move straight away.
			nextUpdateTime = Time.time;
		}
	}
}
