/*
 * Marks a vehicle door as driver or passenger, set in the inspector.
 */
using UnityEngine;

namespace Uncle
{
	public class VehicleDoor : MonoBehaviour
	{
		[SerializeField]
		private VehicleDoorType doorType;

		public VehicleDoorType DoorType
		{
			get { return doorType; }
		}
	}
}
