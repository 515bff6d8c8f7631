/*
 * Builds the friend-rank service for the service locator: it fetches the social wrapper and the
 * coroutine service from the locator and hands both to the new instance's constructor.
 */
using Sticky.Utils;
using UserData;
using Sticky.Utils.Services;

namespace Uncle
{
    public class FriendRankServiceFactory : IServiceFactory<FriendRankService>
    {
        public FriendRankService Construct(IServiceLocator serviceLocator)
        {
            SocialWrapper socialWrapper = serviceLocator.Get<SocialWrapper>();
            CoroutineService coroutineService = serviceLocator.Get<CoroutineService>();

            return new FriendRankService(coroutineService, socialWrapper);
        }
    }
}
