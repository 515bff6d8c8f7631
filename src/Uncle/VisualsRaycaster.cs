/*
 * Decides which of a Detectable's points the eye can see by casting a ray to each one, and caches
 * each result per detectable and layer mask for CACHE_DURATION seconds. GetSightDetails returns a
 * cached entry when one exists and otherwise raycasts and caches the result. Update must run each
 * frame to drop stale entries, or lookups keep returning old results. Rays skip past colliders
 * that belong to the owning entity.
 */
using System.Collections.Generic;
using UnityEngine;
using Sticky.Utils;

namespace Uncle {
    public class VisualsRaycaster {
        #region Public Classes
        public class SightDetails {
            public readonly Detectable Detectable;
            public readonly List<Transform> VisiblePoints;
            public readonly float DetectionTime;
            /// <summary>
            /// Mean squared eye-to-point distance over visible points only. With none visible it is
            /// 0/0, which is NaN, so read it only when CanSeeDetectable is true.
            /// </summary>
            public readonly float AverageSquareDistance;
            public readonly int LayerMask;
            public SightDetails(Detectable detectable, List<Transform> visiblePoints, float detectionTime, float averageSquareDistance, int layerMask) {
                this.Detectable = detectable;
                this.VisiblePoints = visiblePoints;
                this.DetectionTime = detectionTime;
                this.AverageSquareDistance = averageSquareDistance;
                this.LayerMask = layerMask;
            }

            public bool CanSeeDetectable {
                get {
                    return this.VisiblePoints.Count > 0;
                }
            }
        }
        #endregion

        #region Consts
        /// <summary>
        /// Example: a result made at Time.time 5.00 is served until Time.time passes 5.10.
        /// </summary>
        public const float CACHE_DURATION = 0.1f;
        #endregion

        #region Private Fields
        // References
        private Transform eyeTransform;
        // Fields
        List<SightDetails> sightDetailsCache;
        private Entity entity;
        #endregion

        #region Constructors
        public VisualsRaycaster(Transform eyeTransform, Entity entity) {
            this.eyeTransform = eyeTransform;
            this.entity = entity;
            this.sightDetailsCache = new List<SightDetails>();
        }
        #endregion

        #region Methods
        public void Update() {
            this.RemoveDecayedSightDetails();
        }

        public SightDetails GetSightDetails(Detectable detectable, LayerMask layerMask) {
            // The mask is compared as an int, so the same detectable under different masks gets
            // separate entries.
            SightDetails details = this.GetSightDetailsFromCache(detectable, layerMask);
            if ( details != null ) {
                return details;
            }
            details = this.Raycast(detectable, layerMask);
            this.sightDetailsCache.Add(details);
            return details;
        }

        private void RemoveDecayedSightDetails() {
            // Iterates over a copy so that entries can be removed from the live list inside the
            // loop.
            List<SightDetails> sightDetailsCacheCopy = new List<SightDetails>(this.sightDetailsCache);
            foreach ( SightDetails cached in sightDetailsCacheCopy ) {
                if ( Time.time > cached.DetectionTime + CACHE_DURATION ) {
                    this.sightDetailsCache.Remove(cached);
                }
            }
        }

        private SightDetails Raycast(Detectable detectable, LayerMask layerMask) {
            // Find visible points
            List<Transform> visiblePoints = new List<Transform>();
            float averageSquareDistance = 0;
            foreach ( Transform point in detectable.DetectablePoints ) {
                if ( point == null ) {
                    continue;
                }
                Vector3 target = point.position;
                Vector3 start = eyeTransform.position;
                Vector3 direction = (target - start).normalized;
                Ray ray = new Ray(start, direction);
                RaycastHit hit;
                // A ray that hits nothing leaves the point unseen.
                if ( !Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask) ) {
                    continue;
                }

                // If we hit one of our playercollider find the next object that isn't the owner.
                // This ensures we don't need half the layers to be Enemy to make this work properly.
                if ( hit.transform.GetComponentInParent<Entity>() == this.entity ) {
                    // RaycastAll returns hits in no set order, so they are sorted by distance
                    // before the nearest non-owner hit is taken. If every hit belongs to the
                    // owner, hit keeps the owner's collider and the point fails the check below.
                    RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, layerMask);
                    if ( hits.Length <= 0 ) {
                        continue;
                    }
                    System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
                    foreach ( RaycastHit h in hits ) {
                        Entity hitEntity = h.transform.GetComponentInParent<Entity>();
                        if ( hitEntity != this.entity ) {
                            hit = h;
                            break;
                        }
                    }
                }

                // debug
                Debug.DrawRay(start, direction * hit.distance, Color.white, CACHE_DURATION);
                // debug

                Transform hitTransform = hit.transform;
                // The point counts as visible when the nearest blocking collider belongs to the
                // target Detectable or a child of it, not necessarily the point's own collider;
                // anything else in between, including another Detectable, hides it.
                Detectable hitDetectable = hitTransform.GetComponent<Detectable>() ?? hitTransform.GetComponentInParent<Detectable>();
                if ( hitDetectable == null || hitDetectable != detectable ) {
                    continue;
                }
                visiblePoints.Add(point);
                // Distance is measured to the point itself, not to the hit.
                averageSquareDistance += Vector3.SqrMagnitude(target - start);
            }

            // Create sight details
            averageSquareDistance /= visiblePoints.Count;
            return new SightDetails(detectable, visiblePoints, Time.time, averageSquareDistance, layerMask);
        }

        private SightDetails GetSightDetailsFromCache(Detectable detectable, int layerMask) {
            foreach ( SightDetails details in this.sightDetailsCache ) {
                if ( details.Detectable == detectable && details.LayerMask == layerMask ) {
                    return details;
                }
            }
            return null;
        }
        #endregion
    }
}
