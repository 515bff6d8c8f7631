/*
 * Shows or hides the configured objects according to whether the social wrapper reports login as
 * allowed. It applies the current value at once, waits for the wrapper's initialization, then
 * applies the value again, so the final state follows what the wrapper reports afterwards.
 */
using System.Collections;
using Sticky.Utils.Services;
using UnityEngine;
using UserData;

namespace Uncle
{
    /// <summary>
    /// Disables it's gameobject if the user does not have login allowed
    /// </summary>
    public class DisableGameObjectIfSocialDisabled : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] gameObjectsToDeactivate;

        protected IEnumerator Start()
        {
            var socialWrapper = ServiceLocator.Instance.Get<SocialWrapper>();

            Debug.Log("IsAllowed? " + socialWrapper.IsAllowed);

            SetObjectsActive(socialWrapper.IsAllowed);

            yield return socialWrapper.Initialize();

            Debug.Log("Is now Allowed? " + socialWrapper.IsAllowed);
            SetObjectsActive(socialWrapper.IsAllowed);
        }

        private void SetObjectsActive(bool active)
        {
            // An unassigned or empty array in the inspector means nothing is toggled, but a null
            // element would throw here.
            foreach (var obj in gameObjectsToDeactivate)
            {
                obj.SetActive(active);
            }
        }
    }
}
