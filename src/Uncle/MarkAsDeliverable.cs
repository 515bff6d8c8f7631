/*
 * Tracks the local player until they come within one unit of the given object, then raises a
 * collected event and hides the object. After that it shows a marker at the route's last point and
 * waits for the player to reach it before raising an in-place event. Both phases run as coroutines
 * under this instance, so CleanUp stopping that context ends whichever phase is active.
 */
using UnityEngine;
using System.Collections;
using Sticky.Utils;

namespace Uncle
{
    public class MarkAsDeliverable : IObjectConfiguration
    {
        private const float DISTANCE_THRESHOLD = 1.0f;
        private GameObject deliverable;
        private GameObject marker;
        private Vector3 targetDestination;

        private Entity player;

        public void Apply(GameObject obj, Route route)
        {
            targetDestination = route.GetLast().transform.position;
            deliverable = obj;

            marker = ContextService.Instantiate(Resources.Load("DestinationMarker")) as GameObject;
            marker.transform.position = targetDestination;
            // The marker stays hidden until pickup, so the destination only appears once the
            // object is being carried.
            marker.SetActive(false);

            CoroutineService.StartCoroutineStatic(WaitForPickUp(), this);
        }

        public void CleanUp()
        {
            player = null;
            CoroutineService.StopContextStatic(this);
            UnityEngine.Object.Destroy(marker);
        }

        IEnumerator WaitForPickUp()
        {
            // Deactivating the object on pickup is what ends this loop. The check is inclusive, so
            // a distance of exactly 1.0 counts as a pickup.
            while (deliverable.activeSelf)
            {
                yield return WaitForPlayer();

                if (!player)
                {
                    CoroutineService.StopContextStatic(this);
                    yield break;
                }

                float distance = Vector3.Distance(player.transform.position, deliverable.transform.position);
                if (distance <= DISTANCE_THRESHOLD)
                {
                    GlobalEvents.Invoke(new ObjectCollectedEvent(deliverable)); 
                    deliverable.SetActive(false);
                }

                yield return null;
            }

            // Stops this context's coroutines, then starts the delivery phase under the same
            // context.
            CoroutineService.StopContextStatic(this);
            CoroutineService.StartCoroutineStatic(UpdatePosition(), this);
        }

        IEnumerator UpdatePosition()
        {
            marker.SetActive(true);
            while (marker.activeSelf)
            {
                yield return WaitForPlayer();
                
                if (!player)
                {
                    CoroutineService.StopContextStatic(this);
                    yield break;
                }

                float distance = Vector3.Distance(player.transform.position, targetDestination);
                if (distance <= DISTANCE_THRESHOLD)
                {
                    marker.SetActive(false);
                }

                yield return null;
            }

            // Reached only after the player came within one unit of the destination, which hid the
            // marker and ended the loop.
            GlobalEvents.Invoke(new EntityInPlaceEvent(player));
            CoroutineService.StopContextStatic(this);
        }

        YieldInstruction WaitForPlayer()
        {
            return CoroutineService.StartCoroutineStatic(GetPlayer(), this);
        }


        /// <summary>
        /// Polls once per frame until the local player is found. It adds no wait when the field is
        /// already set, and CleanUp clears the field.
        /// </summary>
        IEnumerator GetPlayer()
        {
            while (!player)
            {
                player = EntityUtils.GetLocalPlayer();
                yield return null;
            }
        }
    }
}
