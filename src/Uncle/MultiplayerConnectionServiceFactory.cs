/*
 * Builds the MultiplayerConnectionService for the service locator. It resolves the version, Photon
 * callback and coroutine services from the same locator and passes them to the constructor.
 */
using Sticky.Utils;
using Sticky.Utils.Services;
using Sticky.Utils.Version;

namespace Uncle
{
	public class MultiplayerConnectionServiceFactory : IServiceFactory<MultiplayerConnectionService>
	{
		public MultiplayerConnectionService Construct (IServiceLocator serviceLocator)
		{
			VersionService versionService = serviceLocator.Get<VersionService>();
			PhotonCallbackService callbackService = serviceLocator.Get<PhotonCallbackService>();
			CoroutineService coroutineService = serviceLocator.Get<CoroutineService>();

			return new MultiplayerConnectionService(versionService, callbackService, coroutineService);
		}
	}
}
