/*
 * Starts the outro camera rig at the main camera's pose, then scans all entities in order. The
 * first "LastManStandingEnemy" becomes the camera target, gets its Animator trigger and ends the
 * scan. Any "PreventionEnemy" met before that moves the rig behind it and starts stripping its
 * vehicle.
 */
using UnityEngine;
using Sticky.Utils;
using System.Collections;

namespace Uncle {

    /// <summary>
    /// A set of means for the cut scene placed at the end game outro.
    /// </summary>
    public class OutroCutsceneBehaviour : MonoBehaviour {

        private CharacterVehicleController vehicleController;

        protected void Awake() {
            transform.position = Camera.main.transform.position;
            transform.rotation = Camera.main.transform.rotation;

            var behaviour = GetComponentInChildren<TargettedFovCameraBehaviour>();

            foreach( var entity in Entity.AllEntities ) {
                if( entity.HasTag( "LastManStandingEnemy" ) ) {
                    behaviour.TargetLocator = entity.transform;
                    entity.GetComponent<Animator>().SetTrigger( "LastManStanding" );
                    break;
                }

                if( entity.HasTag( "PreventionEnemy" ) ) {
                    vehicleController = entity.GetComponentInChildren<CharacterVehicleController>();

                    // Places the rig 7.5 units behind the entity and 1.5 units up: an entity at
                    // the origin facing +Z puts the rig at (0, 1.5, -7.5), looking at the entity.
                    var pos = entity.transform.position;
                    pos -= entity.transform.forward * 7.5f;
                    pos.y += 1.5f;

                    transform.position = pos;
                    transform.LookAt( entity.transform );

                    StartCoroutine( DriveAway() );
                }
            }
        }

        private IEnumerator DriveAway() {
            while( true ) {
                if( vehicleController != null && vehicleController.CurrentVehicle != null && vehicleController.CurrentState == CharacterVehicleController.State.Seated ) {

                    var vehicle = vehicleController.CurrentVehicle.GetComponent<InteractiveVehicle>();
                    // Destroying the InteractiveVehicle component removes only that component, not
                    // the vehicle object; the loop checks again every frame while this behaviour
                    // runs.
                    Destroy( vehicle );
                }

                yield return null;
            }
        }
    }
}
