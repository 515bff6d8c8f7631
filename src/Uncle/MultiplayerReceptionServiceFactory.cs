/*
 * Builds the reception service from the connection and Photon callback services taken from the
 * locator.
 */
using Sticky.Utils.Services;

namespace Uncle {
	
	public class MultiplayerReceptionServiceFactory : IServiceFactory<MultiplayerReceptionService> {
		
		public MultiplayerReceptionService Construct(IServiceLocator serviceLocator) {
			var connectionService = serviceLocator.Get<MultiplayerConnectionService>();
			var callbackService = serviceLocator.Get<PhotonCallbackService>();
			return new MultiplayerReceptionService(connectionService, callbackService);
		}

	}

}
