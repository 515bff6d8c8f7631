/*
 * Builds the MultiplayerMatchService for the service locator, resolving the connection and Photon
 * callback services it needs from the same locator.
 */
using Sticky.Utils.Services;

namespace Uncle
{
	public class MultiplayerMatchServiceFactory : IServiceFactory<MultiplayerMatchService>
	{
		public MultiplayerMatchService Construct (IServiceLocator serviceLocator)
		{
			MultiplayerConnectionService connectionService = serviceLocator.Get<MultiplayerConnectionService>();
			PhotonCallbackService callbackService = serviceLocator.Get<PhotonCallbackService>();

			return new MultiplayerMatchService(connectionService, callbackService);
		}
	}
}
