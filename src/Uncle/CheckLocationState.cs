/*
 * An AI state that, while active, walks its entity to where its SuspicionController last noted
 * suspicion, and raises global events when inspection starts, when it arrives and when it stops.
 * Start caches the child MoveAction and SuspicionController, and OnActivate relies on both. The
 * arrival handler is subscribed on activation and removed on deactivation, so only arrivals while
 * the state is active raise AIArrivedAtCheckLocationEvent.
 */
using UnityEngine;
using Sticky.Utils;
using Sticky.Utils.Nodes;

namespace Uncle
{
	[Classification("AI")]
	public class CheckLocationState : AI.State
	{
		[SerializeField]
		private AIMovementController.MovementType movementType;

		private MoveAction moveAction;
		private SuspicionController suspicion;

		protected override void Start()
		{
			base.Start();
			moveAction = entity.GetComponentInChildren<MoveAction>();
			suspicion = entity.GetComponentInChildren<SuspicionController>();
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			GlobalEvents.Invoke(new AIStartInspectingEvent(entity));
			entity.Events.Subscribe<ArrivedAtPositionEvent>(OnArrivedAtPositionEvent);
			moveAction.Move(suspicion.LastSuspicionLocation, movementType);
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			entity.Events.Unsubscribe<ArrivedAtPositionEvent>(OnArrivedAtPositionEvent);
			GlobalEvents.Invoke(new AIStopInspectingEvent(entity));
		}

		private void OnArrivedAtPositionEvent(ArrivedAtPositionEvent e)
		{
			GlobalEvents.Invoke(new AIArrivedAtCheckLocationEvent(entity));
		}
	}
}
