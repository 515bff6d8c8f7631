/*
 * Builds the spawn service for the service locator from GameService and the minimum spawn distance
 * in StaticVehicleData.
 */
using Sticky.Utils.Services;

namespace Uncle
{
	public class StaticVehicleSpawnServiceFactory : IServiceFactory<StaticVehicleSpawnService>
	{
		public StaticVehicleSpawnService Construct(IServiceLocator serviceLocator)
		{
			GameService gameService = serviceLocator.Get<GameService>();
			return new StaticVehicleSpawnService(gameService, StaticVehicleData.MinSpawnDistance);
		}
	}
}
