/*
 * Draws a tester panel on every GUI pass from a SocialWrapper fetched once at startup and from the
 * Facebook SDK's access token. The buttons call the wrapper's Initialize, Login and Logout, and
 * each result is logged, and the current user's picture is drawn at a fixed spot.
 */
using Sticky.Utils.Services;
using UnityEngine;

namespace UserData
{
    public class SocialDebugger : MonoBehaviour
    {
        #region Fields and Properties

        /// <summary>
        /// The social wrapper
        /// </summary>
        private SocialWrapper socialWrapper;

        /// <summary>
        /// The button width
        /// </summary>
        public float buttonWidth = 300f;

        /// <summary>
        /// The button height
        /// </summary>
        public float buttonHeight = 60f;

        #endregion

        #region Methods

        /// <summary>
        /// Awakes this instance.
        /// </summary>
        private void Awake()
        {
            // Fetched once rather than on every GUI pass.
            socialWrapper = ServiceLocator.Instance.Get<SocialWrapper>();
        }

        /// <summary>
        /// Post OnGUI rendering
        /// </summary>
        protected void OnGUI()
        {
            // If the lookup gave no wrapper, the panel draws nothing at all.
            if (socialWrapper == null)
            {
                return;
            }

            GUILayout.Label("Current Session:");
            // CurrentUser is read only while IsLoggedIn is true.
            GUILayout.Label(socialWrapper.IsLoggedIn ? socialWrapper.CurrentUser.ToString() : "<<Not logged in>>");

            GUILayout.Label(string.Empty);
            GUILayout.Label("Facebook Session:");
            GUILayout.Label(string.IsNullOrEmpty(FB.AccessToken) ? "<<Not logged in>>" : FB.AccessToken);

            // GUILayout.Button returns true only on the pass that completes a click, so each
            // action runs once per click.
            if (GUILayout.Button("Init", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)))
            {
                socialWrapper.Initialize(success =>
                {
                    // The success flag is logged in uppercase, for example TRUE.
                    Debug.Log(string.Format("<color=lime> SocialWrapper initialized{0}</color>", success.ToString().ToUpper()));
                });
            }

            if (GUILayout.Button("Login", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)))
            {
                socialWrapper.Login(success =>
                {
                    Debug.Log(string.Format("<color=lime> SocialWrapper Login {0}</color>", success.ToString().ToUpper()));
                });
            }
            if (GUILayout.Button("Logout", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)))
            {
                socialWrapper.Logout();
                Debug.Log(string.Format("<color=lime> SocialWrapper Logged Out</color>"));
            }

            // This checks CurrentUser, not IsLoggedIn, so the picture shows whenever a user object
            // exists.
            if(socialWrapper.CurrentUser != null)
            {
                // The absolute rectangle is placed apart from the GUILayout flow above it.
                GUI.Label(new Rect(300f, 300f, 300f, 300f), socialWrapper.CurrentUser.picture);
            }
        }

        #endregion
    }
}
