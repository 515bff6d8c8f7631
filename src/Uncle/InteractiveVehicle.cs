/*
 * Tags a vehicle object with its type, which is set in the inspector.
 */
using UnityEngine;

namespace Uncle
{
	public class InteractiveVehicle : MonoBehaviour
	{
		[SerializeField]
		private InteractiveVehicleType type;

		public InteractiveVehicleType Type
		{
			get { return type; }
		}
	}
}
