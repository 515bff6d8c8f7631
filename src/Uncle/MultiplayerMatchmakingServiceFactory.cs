/*
 * Builds the MultiplayerMatchmakingService for the service locator, resolving its five
 * dependencies from the same locator. The service's constructor subscribes to reception and
 * connection events, so those subscriptions are set up at construction.
 */
using Sticky.Utils;
using Sticky.Utils.Services;

namespace Uncle
{
	public class MultiplayerMatchmakingServiceFactory : IServiceFactory<MultiplayerMatchmakingService>
	{
		public MultiplayerMatchmakingService Construct (IServiceLocator serviceLocator)
		{
			MultiplayerConnectionService connectionService = serviceLocator.Get<MultiplayerConnectionService>();
			MultiplayerReceptionService receptionService = serviceLocator.Get<MultiplayerReceptionService>();
			PhotonCallbackService callbackService = serviceLocator.Get<PhotonCallbackService>();
			MultiplayerMatchService matchService = serviceLocator.Get<MultiplayerMatchService>();
			CoroutineService coroutineService = serviceLocator.Get<CoroutineService>();

			return new MultiplayerMatchmakingService(connectionService, receptionService, callbackService, matchService, coroutineService);
		}
	}
}
