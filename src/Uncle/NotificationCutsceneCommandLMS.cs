/*
 * Chooses the notification key by the selected character, then runs the base command.
 */
using Sticky.Utils;
using Sticky.Utils.Services;

namespace Uncle{
	public class NotificationCutsceneCommandLMS : NotificationCutsceneCommand {

        [UnityEngine.SerializeField]
        private SerializedString soloLMSKey;

		[UnityEngine.SerializeField]
        private SerializedString ilyaLMSKey;

        public override void Execute() {

			// key is overwritten on this instance before base.Execute because the notification is
			// built from it: Kuryakin selects soloLMSKey, and every other character selects
			// ilyaLMSKey.
			CharacterID selectedCharacter = ServiceLocator.Instance.Get<PlayerDataService>().Instance.SelectedCharacter;

			if( selectedCharacter == CharacterID.Kuryakin ){
				key = soloLMSKey;
			}else{
				key = ilyaLMSKey;
			}

            base.Execute();
        }

        public override void Revert() {
        }
    }
}
