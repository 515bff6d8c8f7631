using UnityEngine;

namespace Uncle {

	/// <summary>
	/// Writes the state of a networked car that this client owns, for the other clients to follow.
	/// </summary>
	public class MultiplayerLocalCarController : MonoBehaviour {

		private Rigidbody carPhysics;

		public void Setup(PhotonView view, Rigidbody carPhysics, CarSteering carSteering, InteractiveVehicle vehicle) {
			this.carPhysics = carPhysics;
		}

		public void SendData(PhotonStream stream) {
			stream.SendNext(this.carPhysics.position);
			stream.SendNext(this.carPhysics.transform.rotation);
			stream.SendNext(this.carPhysics.velocity);
		}

	}

}
