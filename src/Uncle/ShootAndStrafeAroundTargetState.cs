/*
 * Shooting state that also sidesteps the entity one unit to its front, left, back or right, using
 * the configured side or a random one for each attempt. While searchForPosition is set and the
 * entity is in combat with an entity of interest, each Update tries one move. A successful TryMove
 * pauses the search until an ArrivedAtPositionEvent turns it back on. After ten attempts in one
 * activation, the state raises ArrivedAtPositionEvent itself and makes no more attempts.
 */
using UnityEngine;
using Sticky.Utils.Nodes;

namespace Uncle
{
	[Classification("AI")]
	public class ShootAndStrafeAroundTargetState : ShootAtState
	{
		public enum StrafeDirection
		{
			Front,
			Left,
			Back,
			Right,
			Random
		}

		private const int MAX_NUM_SEARCH_CYCLES = 10;

		[SerializeField]
		private StrafeDirection direction;

		private AIMovementController movementController;
		private int currentSearchCycle;
		private bool searchForPosition;

		protected override void Start()
		{
			base.Start();
			movementController = entity.GetComponentInChildren<AIMovementController>();
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			// The subscription lasts only while the state is active and is removed in
			// OnDeactivate.
			entity.Events.Subscribe<ArrivedAtPositionEvent>(OnArrivedAtPosition);

			currentSearchCycle = 0;
			// Stops the entity facing its move target while strafing. OnDeactivate turns this back
			// on.
			movementController.LookAtTargetLocation = false;
			searchForPosition = true;
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();

			entity.Events.Unsubscribe<ArrivedAtPositionEvent>(OnArrivedAtPosition);
			movementController.LookAtTargetLocation = true;
		}

		public override void Update()
		{
			base.Update();

			if (!searchForPosition)
				return;

			if (suspicion.EntityOfInterest == null)
				return;

			if (!combatController.InCombat)
				return;

			// The counter counts attempts, not failures, so successful and failed moves both use
			// up the ten-cycle budget.
			if (currentSearchCycle >= MAX_NUM_SEARCH_CYCLES)
				return;

			searchForPosition = !moveAction.TryMove(Get(suspicion.EntityOfInterest.transform, entity.transform), AIMovementController.MovementType.Walk);
			currentSearchCycle++;

			// This event also reaches this state's own handler and sets searchForPosition again,
			// but the cycle check above then blocks any further attempts.
			if (currentSearchCycle >= MAX_NUM_SEARCH_CYCLES)
				entity.Events.Invoke(new ArrivedAtPositionEvent(entity.transform.position));
		}

		private Vector3 Get(Transform target, Transform source)
		{
			if (direction == StrafeDirection.Random)
				return GetRandom(target, source);

			return Get(target, source, direction);
		}

		private Vector3 GetRandom(Transform target, Transform source)
		{
			// The int overload excludes 4, so this picks one of the four fixed sides and never
			// Random itself.
			var strafeDirection = (StrafeDirection) Random.Range(0, 4);
			return Get(target, source, strafeDirection);
		}

		/// <summary>
		/// Offsets are one unit along the source's local axes. For example, Left gives the point
		/// one unit to the source's left.
		/// </summary>
		private Vector3 Get(Transform target, Transform source, StrafeDirection direction)
		{
			switch (direction)
			{
				case StrafeDirection.Front:
					return source.position + source.forward;
				case StrafeDirection.Left:
					return source.position - source.right;
				case StrafeDirection.Back:
					return source.position - source.forward;
				case StrafeDirection.Right:
					return source.position + source.right;
			}

			return source.position;
		}

		private void OnArrivedAtPosition(ArrivedAtPositionEvent evt)
		{
			searchForPosition = true;
		}
	}
}
