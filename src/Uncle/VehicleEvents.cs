/*
 * Global events for an entity getting into or out of an interactive vehicle. Each carries the
 * entity, the vehicle and the door used, so listeners can tell driver from passenger by
 * Door.DoorType.
 */
using Sticky.Utils;

namespace Uncle
{
	public class EnterVehicleEvent : IGlobalEvent
	{
		public readonly Entity Passenger;
		public readonly InteractiveVehicle Vehicle;
		public readonly VehicleDoor Door;

		public EnterVehicleEvent(Entity passenger, InteractiveVehicle vehicle, VehicleDoor door)
		{
			this.Passenger = passenger;
			this.Vehicle = vehicle;
			this.Door = door;
		}
	}

	public class ExitVehicleEvent : IGlobalEvent
	{
		public readonly Entity Passenger;
		public readonly InteractiveVehicle Vehicle;
		public readonly VehicleDoor Door;

		public ExitVehicleEvent(Entity passenger, InteractiveVehicle vehicle, VehicleDoor door)
		{
			this.Passenger = passenger;
			this.Vehicle = vehicle;
			this.Door = door;
		}
	}
}
