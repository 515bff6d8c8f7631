/*
 * Visibility rule that defers to the local player's CharacterVehicleController.CanEnterVehicle,
 * caching the controller and returning false while no local player exists.
 */
using Sticky.Utils;

namespace Uncle.VisibilityRules {
	public class CanEnterVehicle : VisibilityRule
	{
		private CharacterVehicleController vehicleController;

		public CanEnterVehicle()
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

			return vehicleController.CanEnterVehicle();
		}
	}
}
