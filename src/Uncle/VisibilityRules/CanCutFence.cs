/*
 * Visibility rule that passes when the laser cutter is unlocked and the local player's fence
 * controller reports a cuttable fence. Both lookups are cached, and with no local player it
 * returns false and tries again on the next call.
 */
using Sticky.Utils;
using Sticky.Utils.Services;

namespace Uncle.VisibilityRules {
	public class CanCutFence : VisibilityRule
	{
		private PlayerCuttableFenceController cuttableFenceController;
		private IUnlockable unlockableLaserCutter;

		public CanCutFence () {

		}
		public override bool Validate () {

			if(cuttableFenceController==null) {
				var player = EntityUtils.GetLocalPlayer();

				if(player==null) {
					return false;
				}

				cuttableFenceController = player.GetComponent<PlayerCuttableFenceController>();
			}

			if(unlockableLaserCutter==null) {
				unlockableLaserCutter = ServiceLocator.Instance.Get<UnlockableService>().GetUnlockable(UnlockableItem.LaserCutter);
			}

			return unlockableLaserCutter.IsUnlocked && (cuttableFenceController.GetCuttableFence()!=null);

		}
	}
}
