using UnityEngine;

namespace Uncle {

	/// <summary>
	/// Whether this client's input drives the car: in a match only the client that owns a networked car drives it.
	/// </summary>
	public class CarControl : MonoBehaviour {

		[SerializeField]
		private bool inputActive = true;

		public bool InputActive {
			get {
				return this.inputActive;
			}
			set {
				this.inputActive = value;
			}
		}

	}

}
