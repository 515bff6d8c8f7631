/*
 * Tracks which cover point the entity above this component has claimed, how long it has been in or
 * out of the stealth stance, and how long it has been at the claimed point. Moving to a cover
 * point claims it, and any move releases it. Arriving while a point is claimed raises
 * ArrivedAtCoverPointEvent and starts the at-point timer. Activating or deactivating stealth
 * starts one stance timer and clears the other.
 */
using UnityEngine;
using Sticky.Utils;

namespace Uncle {

    public class CoverInfo : MonoBehaviour {

        private Entity entity;

        public CoverPoint ClaimedCoverPoint { get; private set; }

        private float? timeEnteredCoverStance;
        /// <summary>
        /// Null until the stance has been entered; otherwise the seconds since then, for example
        /// entered at Time.time 10 and read at 12.5 gives 2.5. The two properties below follow the
        /// same rule.
        /// </summary>
        public float? DurationInCoverStance { get { return timeEnteredCoverStance.HasValue ? ( Time.time - timeEnteredCoverStance.Value ) as float? : timeEnteredCoverStance; } }

        private float? timeLeftCoverStance;
        public float? DurationOutCoverStance { get { return timeLeftCoverStance.HasValue ? ( Time.time - timeLeftCoverStance.Value ) as float? : timeLeftCoverStance; } }

        private float? timeAtCoverPoint;
        public float? DurationAtCoverPoint { get { return timeAtCoverPoint.HasValue ? ( Time.time - timeAtCoverPoint.Value ) as float? : timeAtCoverPoint; } }

        protected void Awake() {
            // Requires an Entity on this object or a parent; OnDestroy unsubscribes the same five
            // handlers from it.
            entity = GetComponentInParent<Entity>();
            entity.Events.Subscribe<MoveEvent>( OnMoveEvent );
            entity.Events.Subscribe<MoveToCoverPointEvent>( OnMoveToCoverPointEvent );
            entity.Events.Subscribe<ActivatedStealthEvent>( OnActivatedStealthEvent );
            entity.Events.Subscribe<DeactivatedStealthEvent>( OnDeactivatedStealthEvent );
            entity.Events.Subscribe<ArrivedAtPositionEvent>( OnArrivedAtPositionEvent );
        }

        protected void OnDestroy() {
            entity.Events.Unsubscribe<MoveEvent>( OnMoveEvent );
            entity.Events.Unsubscribe<MoveToCoverPointEvent>( OnMoveToCoverPointEvent );
            entity.Events.Unsubscribe<ActivatedStealthEvent>( OnActivatedStealthEvent );
            entity.Events.Unsubscribe<DeactivatedStealthEvent>( OnDeactivatedStealthEvent );
            entity.Events.Unsubscribe<ArrivedAtPositionEvent>( OnArrivedAtPositionEvent );
        }

        private void OnMoveEvent( MoveEvent e ) {

            if( ClaimedCoverPoint != null ) {
                ClaimedCoverPoint.ReleaseCoverPoint();
                ClaimedCoverPoint = null;
                timeAtCoverPoint = null;
            }
        }

        private void OnMoveToCoverPointEvent( MoveToCoverPointEvent e ) {
            ClaimedCoverPoint = e.CoverPoint;
            ClaimedCoverPoint.ClaimCoverPoint( entity );
        }

        private void OnActivatedStealthEvent( ActivatedStealthEvent e ) {
            timeEnteredCoverStance = Time.time;
            timeLeftCoverStance = null;
        }

        private void OnDeactivatedStealthEvent( DeactivatedStealthEvent e ) {
            timeLeftCoverStance = Time.time;
            timeEnteredCoverStance = null;
        }

        private void OnArrivedAtPositionEvent( ArrivedAtPositionEvent e ) {

            if( ClaimedCoverPoint != null ) {
                entity.Events.Invoke<ArrivedAtCoverPointEvent>( new ArrivedAtCoverPointEvent( ClaimedCoverPoint ) );
                timeAtCoverPoint = Time.time;
            }
        }
    }
}
