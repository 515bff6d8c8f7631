/*
 * Visibility rule that defers to the local player's CharacterVehicleController.CanExitVehicle,
 * caching the controller and returning false while no local player exists.
 */
using Sticky.Utils;

namespace Uncle.VisibilityRules {
	public class CanExitVehicle : VisibilityRule
	{
		private CharacterVehicleController vehicleController;

		public CanExitVehicle()
		{
		}
			
		public override bool Validate ()
		{

			if(vehicleController==null) {
				var player = EntityUtils.GetLocalPlayer();
				if(player==null) {
					return false;
				}
				vehicleController = player.GetComponent<CharacterVehicleController>();
			}

			return vehicleController.CanExitVehicle();
		}
	}
}
