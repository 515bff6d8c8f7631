/*
 * Builds the multiplayer game service for the service locator. It resolves the game, match,
 * spawn-point and car-manager services from the same locator and passes them to the constructor in
 * that order.
 */
using Sticky.Utils.Services;

namespace Uncle
{
    public class MultiplayerGameServiceFactory : IServiceFactory<MultiplayerGameService>
    {

        public MultiplayerGameService Construct(IServiceLocator serviceLocator)
        {
            var gameService = serviceLocator.Get<GameService>();
            var matchService = serviceLocator.Get<MultiplayerMatchService>();
            var spawnPointService = serviceLocator.Get<MultiplayerSpawnPointService>();

            var carService = serviceLocator.Get<MultiplayerCarManager>();

            return new MultiplayerGameService(gameService, matchService, spawnPointService, carService);
        }
    }
}
