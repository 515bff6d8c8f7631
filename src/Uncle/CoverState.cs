/*
 * Sends the entity, when this AI state activates, to the cover point picked by its
 * NearestViableCoverProvider, and raises a MoveToCoverPointEvent naming that point.
 */
using UnityEngine;
using Sticky.Utils.Nodes;
using AI;

namespace Uncle
{
	[Classification("AI")]
	public class CoverState : State
	{
		[SerializeField]
		private AIMovementController.MovementType movementType;

		private MoveAction moveAction;
		private NearestViableCoverProvider coverProvider;

		protected override void Start()
		{
			base.Start();
			moveAction = entity.GetComponentInChildren<MoveAction>();
			coverProvider = entity.GetComponentInChildren<NearestViableCoverProvider>();
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			// Reading TargetEntity can trigger the provider's throttled cover refresh before the
			// point is returned.
			var coverPoint = (CoverPoint)coverProvider.TargetEntity;
			moveAction.Move(coverPoint.transform.position, movementType);
			entity.Events.Invoke(new MoveToCoverPointEvent(coverPoint));
		}
	}
}
