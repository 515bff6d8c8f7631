using Sticky.Utils;
using Sticky.Utils.Services;
using UserData;

namespace Uncle
{
    /// <summary>
    /// The player's rank among their social friends. Nothing asks it for a rank yet: it holds the services it
    /// works with, as FriendRankServiceFactory builds it.
    /// </summary>
    public class FriendRankService : IService
    {
        private readonly CoroutineService coroutineService;
        private readonly SocialWrapper socialWrapper;

        public FriendRankService(CoroutineService coroutineService, SocialWrapper socialWrapper)
        {
            this.coroutineService = coroutineService;
            this.socialWrapper = socialWrapper;
        }
    }
}
