/*
 * Guides an entity to the route's last point by storing that point in its AI characteristics,
 * placing a marker there, and showing the remaining distance. Apply starts two coroutines under
 * this instance. CreateNotification builds the notification after a delay. UpdatePosition measures
 * the distance every frame and refreshes the text once the notification exists. On arrival it
 * raises an in-place event and retries boarding a vehicle. CleanUp stops both coroutines,
 * removes the marker and closes the notification.
 */
using System.Collections;
using UnityEngine;
using Sticky.Utils;
using Bool = Sticky.Utils.Localization.Bool;

namespace Uncle
{
    using Localization = Sticky.Utils.Localization.LocalizedStringItem;
    public class PassTargetDestination : IObjectConfiguration
    {
        private const float DISTANCE_THRESHOLD = 0.5f;
        private Entity enemy;
        private GameObject marker;
        private Vector3 targetDestination;
        private bool reachedDestination;
        private AnimatedNotification notification;
        private Localization notificationString;
        private bool useMetricSystem;
        private CharacterVehicleController vehicleController;

        public void Apply(GameObject obj, Route route)
        {
            targetDestination = route.GetLast().transform.position;
            enemy = obj.GetComponent<Entity>();
            vehicleController = enemy.GetComponentInChildren<CharacterVehicleController>();
            reachedDestination = false;

            marker = ContextService.Instantiate(Resources.Load("DestinationMarker")) as GameObject;
			marker.transform.position = targetDestination;

			// Searches inactive children as well, so the destination is stored even when that
			// component's object is disabled.
			AI.Characteristics component = obj.GetComponentInChildren<AI.Characteristics>(true);
            component.AddVector3("TargetDestination", targetDestination);

            CoroutineService.StartCoroutineStatic(CreateNotification(), this);
			CoroutineService.StartCoroutineStatic(UpdatePosition(), this);
		}

        public void CleanUp()
        {
            CoroutineService.StopContextStatic(this);
            if (marker != null)
            {
                UnityEngine.Object.Destroy(marker);
            }
            if (notification != null && notification.Handle != null)
            {
                notification.Close(false);
            }
        }

        IEnumerator CreateNotification()
        {
            yield return new WaitForSeconds(1.0f);

            // This flag is set before the notification exists, and UpdatePosition reads it only
            // once the notification has a handle, so the unit is settled before any text is shown.
            useMetricSystem = new Bool("Game", "use_metric_system", false);

            if (useMetricSystem)
            {
                notificationString = new Localization("Game", "mission_target_escape_distance_metric");
            }
            else 
            {
                notificationString = new Localization("Game", "mission_target_escape_distance_imperial");
            }

            // Recreates the notification each frame until one comes back with a handle, and only
            // then opens it.
            while (notification == null || notification.Handle == null)
            {
                notification = new AnimatedNotification(3.0f, 3.0f, NotificationType.Normal, notificationString);
                yield return null;
            }

            notification.Open();
        }

        IEnumerator UpdatePosition()
		{
			while (!reachedDestination)
			{
				float distance = Vector3.Distance(enemy.transform.position, targetDestination);

                if (notification != null && notification.Handle != null)
                {
                    float displayDistance = Mathf.Floor(distance);
                    // Both are floored to whole units, so 3.7 m shows 3 and a converted 12.9 ft shows 12.
                    if (!useMetricSystem)
                    {
                        // convert to Feet
                        float Feet = Sticky.Utils.Units.Convert(distance, Sticky.Utils.Units.UnitType.METERS, Sticky.Utils.Units.UnitType.FEET);
                        displayDistance = Mathf.Floor(Feet);
                    }

                    notificationString.SetParameter("distance", new UnlocalizedStringItem(displayDistance.ToString("0")));
                    notification.UpdateText(notificationString);
                }
              
				// The check is inclusive at 0.5. Because the marker is destroyed here, CleanUp
				// tests it for null before destroying it.
				if (distance <= DISTANCE_THRESHOLD)
				{
					reachedDestination = true;
					UnityEngine.Object.Destroy(marker);
				}

				yield return null;
			}

			GlobalEvents.Invoke(new EntityInPlaceEvent(enemy));

			// Boarding is retried every frame until it succeeds, and the notification is closed
			// only after that.
			while (!vehicleController.TryEnterVehicle())
			{
				yield return null;
			}

            CleanUp();
        }
    }
}
