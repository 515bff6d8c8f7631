/*
 * Visibility rule that passes only while a MissionSystem is found and no tutorial is in progress.
 * The lookup is retried until it succeeds, then cached.
 */
using Sticky.Utils;

namespace Uncle.VisibilityRules {
	public class AllowMultiplayer : VisibilityRule
	{
		private MissionSystem missionSystem;

		public AllowMultiplayer () {

		}
		public override bool Validate () {
			if(missionSystem==null) {
				missionSystem = Dependencies.Get<MissionSystem>();
			}

			if(missionSystem!=null) {
				return !missionSystem.TutorialInProgress;
			}

			return false;
		}
	}
}
