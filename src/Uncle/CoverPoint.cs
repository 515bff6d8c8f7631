/*
 * A cover spot that registers itself in a static set while enabled and can be claimed by one
 * entity at a time. It is viable against a hostile that is more than HOSTILE_SAFE_DISTANCE away
 * and within half of safeAngle on either side of its forward direction. Gizmos show whether it is
 * claimed and which arc it covers.
 */
using System.Collections.Generic;
using Sticky.Utils;
using UnityEngine;

namespace Uncle {

    public class CoverPoint : Entity {

        public const float IN_POSITION_THRESHOLD = 0.4f;
        public const float HOSTILE_SAFE_DISTANCE = 4f;

        public enum Type {
            Low,
            High,
			Sidestep,
		}

		[SerializeField]
        private Type coverType;

        private Transform trans;

        [SerializeField]
        private float safeAngle = 130f;

        private Entity claimingEntity;

        /// <summary>
        /// Shared by all instances; OnEnable adds and OnDisable removes, so AllCoverPoints lists
        /// only enabled points.
        /// </summary>
        private static HashSet<CoverPoint> allCoverPoints = new HashSet<CoverPoint>();
        public static IEnumerable<CoverPoint> AllCoverPoints {
            get { return allCoverPoints; }
        }

        public bool IsFree {
            get { return claimingEntity == null; }
        }

        public Type CoverType {
            get { return coverType; }
        }

        public Transform Trans {
            get { return trans; }
        }

        /// <summary>
        /// A null hostile counts as viable, so with no known threat any point is acceptable.
        /// </summary>
        public bool IsViableCoverPoint( Entity hostileEntity ) {

            if( hostileEntity == null ) {
                return true;
            }

            // Minimum distance between hostile entity and cover point
            if( !IsAtSafeDistanceFromHostile( hostileEntity ) ) {
                return false;
            }

			return GivesCoverFromHostile (hostileEntity) && IsAtSafeDistanceFromHostile (hostileEntity);
        }

        private bool GivesCoverFromHostile( Entity hostileEntity ) {

            Vector3 hostilePosition = hostileEntity.transform.position;
            Vector3 forwardVector = trans.forward; //  Get forward vector of the cover point
            Vector3 heading = hostilePosition - trans.position; // Get heading to player
            heading = heading.FlattenY();

            Vector3 dirToHostile = heading.normalized; // Directional vector to player

            // The heading passes through FlattenY before it is normalized, while forward is used
            // as it is. With the default safeAngle of 130, a hostile 60 degrees off forward is
            // covered and one at 70 degrees is not.
            float checkAngle = Vector3.Angle( forwardVector, dirToHostile ); // Get angle

            bool givesCover = checkAngle <= safeAngle / 2f;

            return givesCover;
        }

        private bool IsAtSafeDistanceFromHostile( Entity hostileEntity ) {

            Vector3 hostilePosition = hostileEntity.transform.position;
            Vector3 heading = hostilePosition - trans.position; // Get heading to player
            float distSqr = heading.sqrMagnitude;

            // Squared distances avoid a square root: a hostile 3 units away gives 9, which is not
            // above 16, so the point is rejected, while 5 units gives 25 and passes.
            bool safeFromDanger = distSqr > HOSTILE_SAFE_DISTANCE * HOSTILE_SAFE_DISTANCE;

            return safeFromDanger;
        }

        public void ClaimCoverPoint( Entity entity ) {
            claimingEntity = entity;
        }

        public void ReleaseCoverPoint() {
            claimingEntity = null;
        }

        /// <summary>
        /// Caches the transform that Trans and the cover checks read, so those checks need Awake to
        /// have run first.
        /// </summary>
        protected override void Awake() {
            trans = transform;
        }

        protected override void OnEnable() {
            base.OnEnable();
            allCoverPoints.Add( this );
        }

        protected override void OnDisable() {
            base.OnDisable();
            allCoverPoints.Remove( this );
        }

        protected void OnDrawGizmos() {

            // Show where the cover points are... if they are free or not.
            Color color = IsFree ? Color.green : Color.red;
            color.a = 0.25f;
            Gizmos.color = color;
            Gizmos.DrawSphere( transform.position, 0.25f );
            Gizmos.color = Color.red;
        }

        protected void OnDrawGizmosSelected() {
            Gizmos.color = Color.blue;

            Vector3 direction1 = transform.position + Quaternion.AngleAxis( safeAngle / 2, Vector3.up ) * transform.forward;
            Vector3 direction2 = transform.position + Quaternion.AngleAxis( -( safeAngle / 2 ), Vector3.up ) * transform.forward;

            Gizmos.DrawLine( transform.position, direction1 );
            Gizmos.DrawLine( transform.position, direction2 );

            // InverseLerp maps safeAngle onto a fraction of a full turn, so 130 degrees gives
            // about 0.361; the two lines above are one unit long because forward is a unit vector.
            GizmosUtils.DrawArcXZ( transform.position, transform.forward, Mathf.InverseLerp( 0f, 360f, safeAngle ) );
        }
	}
}
