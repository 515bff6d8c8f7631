/*
 * Places a text label on a ring around the minimap in the target's direction, measured against the
 * main camera's facing, and writes the whole-number distance to the target into a localized
 * string. SetTarget and SetMarker must be called right after the component is added, because the
 * first LateUpdate destroys the object if either is still null. Each LateUpdate then finds the
 * local player if needed, copies the marker's visibility onto the text, and recomputes position
 * and distance.
 */
using Sticky.Utils;
using Sticky.Utils.Localization;
using Sticky.Utils.Swizzle;
using UnityEngine;

namespace Uncle
{
    public class MinimapDistanceTrackElement : MonoBehaviour
    {
        private LocalizedStringItem localizedString;
        private LocalizedText text;
        private Transform target;
        private MinimapMarker marker;
        private Entity player;
        protected void Awake()
        {
            text = GetComponent<LocalizedText>();
        }
        protected void LateUpdate()
        {
            if (marker == null || target == null)
            {
                Destroy(gameObject);
                return;
            }
            if (player == null)
            {
                player = EntityUtils.GetLocalPlayer();
                if (player == null)
                {
                    // No local player yet, so nothing updates this frame and the lookup runs again
                    // next frame.
                    return;
                }
            }
            // Hide or show element
            text.enabled = marker.Renderer.enabled;
            // While the marker is hidden, position and text stay as they were last set.
            if (!marker.Renderer.enabled)
            {
                return;
            }
            UpdateText();
        }
        public void SetTarget(Transform target)
        {
            this.target = target;
        }
        public void SetMarker(MinimapMarker marker)
        {
            this.marker = marker;
        }
        private void UpdateText()
        {
            Vector2 plrToTargetDir = (target.transform.position.xz() - player.transform.position.xz()).normalized;
            Vector2 playerForward = Camera.main.transform.forward.xz();
            float signedAngle = Math2D.GetSignedAngle(playerForward, plrToTargetDir);
            // An angle of zero leaves the offset at (0, 200), the top of the ring.
            transform.localPosition = Math2D.Rotate(new Vector2(0, 200), signedAngle);
            var distance = Vector3.Distance(player.transform.position, target.position);
            LocalizeDistance(distance);
        }
        private void LocalizeDistance(float distance)
        {
            // The unit setting is read again every frame, so a change to it shows up on the next
            // update.
            bool metric = (bool)new Sticky.Utils.Localization.Bool("Game", "use_metric_system", false);
            localizedString = new LocalizedStringItem("Game", metric ? "distance_metric" : "distance_imperial", StringItem.Effect.NoEffect);
            if (metric)
            {
                // Floor truncates rather than rounds, so 12.9 m shows "12".
                distance = Mathf.Floor(distance);
            }
            else
            {
                // The distance is treated as meters, so 10 becomes about 32.8 feet and shows "32".
                float feet = Units.Convert(distance, Units.UnitType.METERS, Units.UnitType.FEET);
                distance = Mathf.Floor(feet);
            }
            localizedString.SetParameter("distance", new UnlocalizedStringItem(distance.ToString("0"), StringItem.Effect.NoEffect));
            text.UpdateText(localizedString);
        }
        private string StripExcessNumbers(float value)
        {
            string s = value.ToString();
            s = s.Substring(0, s.IndexOf('.') + 3);
            return s;
        }
    }
}
