using UnityEngine;

namespace Uncle {

	/// <summary>
	/// Marks the steering part of a drivable car; the multiplayer car controllers are handed it with the car's body.
	/// </summary>
	public class CarSteering : MonoBehaviour {
	}

}
