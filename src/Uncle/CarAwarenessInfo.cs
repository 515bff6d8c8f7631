/*
 * Watches cars seen by the owning entity and keeps a list of those currently heading at it.
 * Noticed and lost events on the owner's event bus start and stop a per-car coroutine, and each
 * coroutine re-checks its car every frame, adding it to or removing it from the endangering list
 * that EndangeringCar reads to pick the nearest. trackedCars is both the set of monitored cars and
 * the coroutines' stop signal: removing an entry ends its coroutine on the next frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sticky.Utils;

namespace Uncle {
    public class CarAwarenessInfo : MonoBehaviour {
        #region Consts
        /// <summary>
        /// A car is endangering only when all three hold: it is within 10 units (compared squared,
        /// against 100), the absolute dot product of its forward with the direction to the owner is
        /// above 0.7, and its squared per-frame displacement exceeds 0.001.
        /// </summary>
        public const string CAR_TAG = "Car";
        public const float CAR_ENDANGER_RANGE = 10f;
        public const float CAR_ENDANGER_DOT = 0.7f;
        public const float CAR_ENDANGER_VELOCITY = 0.001f;
        #endregion

        #region Private Fields
        // Refs
        private Entity owner;
        // Fields
        private List<Detectable> trackedCars;
        private List<Detectable> endangeringCars;
        #endregion

        #region Mono Methods
        protected void Awake() {
            this.owner = GetComponentInParent<Entity>();
            this.trackedCars = new List<Detectable>();
            this.endangeringCars = new List<Detectable>();
        }

        protected void OnEnable() {
            this.owner.Events.Subscribe<NoticedDetectableEvent>(OnNoticedDetectableEvent);
            this.owner.Events.Subscribe<LostDetectableEvent>(OnLostDetectableEvent);
            // Restarts monitoring for cars left in trackedCars. Each is removed first because
            // MonitorCarMovement adds it back when it starts, and the ToArray copy allows that
            // change during the loop.
            foreach ( Detectable detectable in this.trackedCars.ToArray() ) {
                this.trackedCars.Remove(detectable);
                StartCoroutine("MonitorCarMovement", detectable);
            }
        }

        protected void OnDisable() {
            this.owner.Events.Unsubscribe<NoticedDetectableEvent>(OnNoticedDetectableEvent);
            this.owner.Events.Unsubscribe<LostDetectableEvent>(OnLostDetectableEvent);
        }

        protected void OnDrawGizmosSelected() {
            Gizmos.color = new Color(1, 0, 0, 0.5f);

            GizmosUtils.DrawCircleXZ(transform.position, CAR_ENDANGER_RANGE);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Nearest endangering car by squared distance from the owner, or null when the list is
        /// empty or holds only missing entries, which are logged and skipped.
        /// </summary>
        public Entity EndangeringCar {
            get {
                Entity nearestEntity = null;
                float shortestDistance = float.MaxValue;
                foreach ( Detectable detectable in this.endangeringCars ) {
                    if ( detectable == null || detectable.Entity == null ) {
                        Debug.Log("detectable (" + (detectable != null) + ") or Entity (" + (detectable != null && detectable.Entity != null) + ") not found. Call Sam.", this);
                        continue;
                    }
                    Vector3 dir = detectable.Entity.transform.position - this.owner.transform.position;
                    float sqrDist = Vector3.SqrMagnitude(dir);
                    if ( sqrDist < shortestDistance ) {
                        shortestDistance = sqrDist;
                        nearestEntity = detectable.Entity;
                    }
                }
                return nearestEntity;
            }
        }
        #endregion

        #region Private Methods
        private bool IsDetectableCar(Detectable detectable) {
            return detectable.Entity.HasTag(CAR_TAG);
        }

        private bool IsCarInAlertRange(Detectable detectable) {
            Vector3 direction = detectable.Entity.transform.position - this.owner.transform.position;
            float sqrDist = Vector3.SqrMagnitude(direction);
            return sqrDist <= CAR_ENDANGER_RANGE * CAR_ENDANGER_RANGE;
        }
        #endregion

        #region Coroutines
        private IEnumerator MonitorCarMovement(Detectable detectable) {
            // StartCoroutine runs this body up to the first yield straight away, so the car is
            // already in trackedCars before the caller's next Contains check.
            this.trackedCars.Add(detectable);
            Entity carEntity = detectable.Entity;
            Vector3 previousPosition = carEntity.transform.position;
            while ( this.trackedCars.Contains(detectable) && carEntity != null ) {
                Vector3 carForward = carEntity.transform.forward;
                Vector3 directionToAI = (this.owner.transform.position - carEntity.transform.position).normalized;
                // Displacement since the last frame. It is zero on the first pass, so a car can
                // become endangering only from its second frame on.
                Vector3 velocity = carEntity.transform.position - previousPosition;
                // Abs makes a car pointing directly away count the same as one pointing at the
                // owner; 0.7 allows about 45 degrees either way. Example: a car 6 units away,
                // pointing at the owner and moving 0.05 per frame, gives dot 1, 36 ≤ 100 and
                // 0.0025 > 0.001, so it is endangering.
                float dot = Mathf.Abs(Vector3.Dot(carForward, directionToAI));
                bool endangering = dot > CAR_ENDANGER_DOT && IsCarInAlertRange(detectable) && velocity.sqrMagnitude > CAR_ENDANGER_VELOCITY;
                if ( endangering && !this.endangeringCars.Contains(detectable) ) {
                    this.endangeringCars.Add(detectable);
                }
                else if ( !endangering && this.endangeringCars.Contains(detectable) ) {
                    this.endangeringCars.Remove(detectable);
                }
                previousPosition = carEntity.transform.position;
                yield return null;
            }
        }
        #endregion

        #region Events
        private void OnNoticedDetectableEvent(NoticedDetectableEvent e) {
            if ( IsDetectableCar(e.Detectable) ) {
                if ( !this.trackedCars.Contains(e.Detectable) ) {
                    StartCoroutine("MonitorCarMovement", e.Detectable);
                }
            }
        }

        /// <summary>
        /// Removing the car from trackedCars stops its coroutine on the next frame. The endangering
        /// entry is dropped at once, so EndangeringCar stops returning it right away.
        /// </summary>
        private void OnLostDetectableEvent(LostDetectableEvent e) {
            this.trackedCars.Remove(e.Detectable);
            if ( this.endangeringCars.Contains(e.Detectable) ) {
                this.endangeringCars.Remove(e.Detectable);
            }
        }
        #endregion
    }
}
