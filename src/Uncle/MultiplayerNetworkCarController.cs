/*
 * Makes a car owned by another client follow the position, rotation and velocity that client
 * streams. ReceiveData stores the latest state and marks it present. On copies not owned here,
 * Update pushes that position forward by the velocity and eases the rigidbody toward it each
 * frame. The EnterCar and ExitCar RPCs switch the body's own physics off and back on.
 */
using UnityEngine;

namespace Uncle {

	/// <summary>
	/// Makes a networked car that another client owns follow the state that client sends, and hands the car
	/// to the received state alone while another player drives it.
	/// </summary>
	public class MultiplayerNetworkCarController : MonoBehaviour {

		/// <summary>
		/// Rate at which the car closes the gap to the network state each second; it is scaled by
		/// the frame time in Update.
		/// </summary>
		private const float SMOOTHING = 10f;

		private PhotonView view;
		private Rigidbody carPhysics;
		private InteractiveVehicle vehicle;

		/// <summary>
		/// Stays false until a state has arrived, so Update never moves the car toward the default
		/// zero position and rotation.
		/// </summary>
		private bool hasNetworkState;
		private Vector3 networkPosition;
		private Quaternion networkRotation;
		private Vector3 networkVelocity;

		/// <summary>
		/// Update does nothing until this has given it the view and the rigidbody. The steering
		/// argument is accepted but not stored.
		/// </summary>
		public void Setup(PhotonView view, Rigidbody carPhysics, CarSteering carSteering, InteractiveVehicle vehicle) {
			this.view = view;
			this.carPhysics = carPhysics;
			this.vehicle = vehicle;
		}

		/// <summary>
		/// The reads must match the sender's write order: position, rotation, then velocity. Any
		/// other order makes the casts throw.
		/// </summary>
		public void ReceiveData(PhotonStream stream) {
			this.networkPosition = (Vector3)stream.ReceiveNext();
			this.networkRotation = (Quaternion)stream.ReceiveNext();
			this.networkVelocity = (Vector3)stream.ReceiveNext();
			this.hasNetworkState = true;
		}

		protected void Update() {
			if (this.carPhysics == null || this.view == null) {
				return;
			}
			// The owner drops any stored state, so if ownership later moves away, the car waits
			// for fresh data instead of jumping back to a stale one.
			if (this.view.isMine) {
				this.hasNetworkState = false;
				return;
			}
			if (!this.hasNetworkState) {
				return;
			}

			// Extrapolates between packets. For example, at 10 m/s and 0.02 s per frame, the
			// target moves 0.2 m each frame until the next state replaces it.
			this.networkPosition += this.networkVelocity * Time.deltaTime;
			// At 60 fps, t is about 0.0167 × 10 = 0.167, so each frame covers about a sixth of the
			// gap. Below 10 fps t clamps to 1 and the car snaps to the target.
			var t = Mathf.Clamp01(Time.deltaTime * SMOOTHING);
			this.carPhysics.velocity = this.networkVelocity;
			this.carPhysics.position = Vector3.Lerp(this.carPhysics.position, this.networkPosition, t);
			this.carPhysics.transform.rotation = Quaternion.Slerp(this.carPhysics.transform.rotation, this.networkRotation, t);
		}

		#region Events

		/// <summary>
		/// While another player drives, the body is made kinematic so local physics stops pushing
		/// it and only the streamed state moves it.
		/// </summary>
		[RPC]
		protected void EnterCar(byte doorType) {
			Debug.Log("[MultiplayerNetworkCarController] Other player entered " + this.vehicle.name + " by door: " + (VehicleDoorType)doorType);
			if (this.carPhysics != null) {
				this.carPhysics.isKinematic = true;
			}
		}

		/// <summary>
		/// Turns the body's own physics back on when the other driver leaves.
		/// </summary>
		[RPC]
		protected void ExitCar(byte doorType) {
			Debug.Log("[MultiplayerNetworkCarController] Other player left " + this.vehicle.name + " by door: " + (VehicleDoorType)doorType);
			if (this.carPhysics != null) {
				this.carPhysics.isKinematic = false;
			}
		}

		#endregion

	}

}
