using UnityEngine;
using Sticky.Utils;

namespace Uncle {

    /// <summary>
    /// Behaviour for the cut scene placed at the end game outro.
    /// It makes sure the cut scene is play from the position of the players camera.
    /// </summary>
    public class PlaceAtCurrentCamera : MonoBehaviour {

        protected void Awake() {
            transform.position = Camera.main.transform.position;
            transform.rotation = Camera.main.transform.rotation;

            var behaviour = GetComponentInChildren<TargettedFovCameraBehaviour>();

            foreach( var entity in Entity.AllEntities ) {
                if( entity.HasTag( "LastManStandingEnemy" ) ) {
                    behaviour.TargetLocator = entity.transform;
                    break;
                }
            }
        }
    }
}
