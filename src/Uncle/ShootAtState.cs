/*
 * Drives an AI that fires at the entity it is suspicious of. Start caches the suspicion, combat,
 * move and visuals components from the entity's children. While the state is active, Update starts
 * weapon use when none is in progress and a target exists, and deactivation stops it. Subclasses
 * can test line of sight with CanSeeEntityOfInterest.
 */
using AI;
using Sticky.Utils;
using Sticky.Utils.Nodes;

namespace Uncle
{
	/// <summary>
	/// Uses the weapon on the entity of interest while active; the weapon's aim controller points it.
	/// </summary>
	[Classification("AI")]
	public class ShootAtState : State
	{
		protected SuspicionController suspicion;
		protected EntityCombatController combatController;
		protected MoveAction moveAction;

		private Visuals visuals;

		/// <summary>
		/// Update and OnDeactivate use these cached components directly, so each one must exist
		/// under the entity.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			suspicion = entity.GetComponentInChildren<SuspicionController>();
			combatController = entity.GetComponentInChildren<EntityCombatController>();
			moveAction = entity.GetComponentInChildren<MoveAction>();
			visuals = entity.GetComponentInChildren<Visuals>();
		}

		public override void Update()
		{
			base.Update();

			// Nothing starts while weapon input is already held or there is no target. The event
			// is raised only when StartUseWeapon reports success.
			if (!combatController.HasWeaponInput && suspicion.EntityOfInterest != null && combatController.StartUseWeapon())
			{
				GlobalEvents.Invoke(new AIStartUseWeapon(entity, suspicion.EntityOfInterest));
			}
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			// Releases the weapon so firing does not carry on into the next state.
			combatController.StopUseWeapon();
		}

		protected bool CanSeeEntityOfInterest(LayerMaskAsset layerMaskAsset)
		{
			var detectable = suspicion.DetectableOfInterest;
			// Reports false when there is no detectable of interest, without casting a sight ray.
			return detectable != null && visuals.Raycaster.GetSightDetails(detectable, layerMaskAsset).CanSeeDetectable;
		}
	}
}
