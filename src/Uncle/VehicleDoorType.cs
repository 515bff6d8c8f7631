/*
 * The two kinds of vehicle door that VehicleDoor and the vehicle events carry.
 */
namespace Uncle
{
	public enum VehicleDoorType
	{
		Driver,
		Passenger
	}
}
