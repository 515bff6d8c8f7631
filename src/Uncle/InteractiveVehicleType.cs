/*
 * The kinds of drivable vehicle an InteractiveVehicle can be.
 */
namespace Uncle
{
	public enum InteractiveVehicleType
	{
		Normal,
		RockCrawler,
		Truck
	}
}
