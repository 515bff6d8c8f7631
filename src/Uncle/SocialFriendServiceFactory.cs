/*
 * Builds the social friend service for the service locator. It resolves the social wrapper,
 * coroutine service and reception service from the locator, and constructing the service also
 * starts social initialization.
 */
using Sticky.Utils;
using Sticky.Utils.Services;
using UserData;

namespace Uncle
{
    public class SocialFriendServiceFactory : IServiceFactory<SocialFriendService>
    {
        public SocialFriendService Construct(IServiceLocator serviceLocator)
        {
            var socialWrapper = serviceLocator.Get<SocialWrapper>();
            var coroutineService = serviceLocator.Get<CoroutineService>();
            var receptionService = serviceLocator.Get<MultiplayerReceptionService>();

            return new SocialFriendService(socialWrapper, coroutineService, receptionService);
        }
    }
}
