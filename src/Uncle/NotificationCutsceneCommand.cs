/*
 * A cutscene step that builds a timed notification from this component's key, duration and image
 * in a coroutine, then opens it. Revert does nothing.
 */
using System.Collections;
using Sticky.Utils;

namespace Uncle {

    public class NotificationCutsceneCommand : CutsceneCommand {

        [UnityEngine.SerializeField]
        protected SerializedString key;

        [UnityEngine.SerializeField]
        private float duration;

        [UnityEngine.SerializeField]
        private UnityEngine.Sprite image;

        public override void Execute() {
            StartCoroutine( CreateNotification() );
        }

        public override void Revert() {
        }

        private IEnumerator CreateNotification() {

            INotification notification = new AnimatedTimedNotification( 3f, 3f, duration, NotificationType.Normal, key, image );
            // When a notification comes back without a Handle, a new one is built each frame until
            // one has a Handle, and only that one is opened.
            while( notification == null || notification.Handle == null ) {
                notification = new AnimatedTimedNotification( 3f, 3f, duration, NotificationType.Normal, key, image );
                yield return null;
            }

            notification.Open();
        }
    }
}
