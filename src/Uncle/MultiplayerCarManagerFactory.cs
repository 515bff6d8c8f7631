/*
 * Builds the car manager for the service locator from the match service and the interactive
 * vehicle spawn service, both resolved from the same locator.
 */
using Sticky.Utils.Services;

namespace Uncle
{
    public class MultiplayerCarManagerFactory : IServiceFactory<MultiplayerCarManager>
    {
        public MultiplayerCarManager Construct(IServiceLocator serviceLocator)
        {
            var matchService = serviceLocator.Get<MultiplayerMatchService>();

            var vehicleSpawnService = serviceLocator.Get<InteractiveVehicleSpawnService>();

            return new MultiplayerCarManager(matchService, vehicleSpawnService);
        }
    }
}
