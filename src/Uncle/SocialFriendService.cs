/*
 * Finds which players currently in the multiplayer reception are Facebook friends of the signed-in
 * user. FindFriends runs a coroutine under a private context object. The coroutine waits for the
 * social wrapper to initialize, requests the friend ids, and polls each frame until they arrive.
 * It then filters the reception's players down to Facebook users whose id is in the list, and
 * passes them to the callback. An empty id list, or not being in the reception, gives an empty
 * result.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Sticky.Utils;
using Sticky.Utils.Services;
using UserData;

namespace Uncle
{
    public class SocialFriendService : IService
    {
        private readonly SocialWrapper socialWrapper;
        private readonly CoroutineService coroutineService;
        private readonly MultiplayerReceptionService receptionService;

        /// <summary>
        /// A private context object for the coroutine service, so this service's searches run under
        /// their own context.
        /// </summary>
        private object findingFriendsContext = new object();

        public SocialFriendService(SocialWrapper socialWrapper, CoroutineService coroutineService, MultiplayerReceptionService receptionService)
        {
            this.socialWrapper = socialWrapper;
            this.coroutineService = coroutineService;
            this.receptionService = receptionService;

            // Initialization is started here without waiting. The search coroutine yields on
            // Initialize again before using the wrapper.
            socialWrapper.Initialize();
        }

        /// <summary>
        /// The returned instruction lets a caller's coroutine yield until the search has finished
        /// and the callback has run.
        /// </summary>
        public YieldInstruction FindFriends(Action<IEnumerable<MultiplayerPlayer>> callback)
        {
            return coroutineService.StartCoroutine(DoFindFriends(callback), findingFriendsContext);
        }

        private IEnumerator DoFindFriends(Action<IEnumerable<MultiplayerPlayer>> callback)
        {
            yield return socialWrapper.Initialize();

            string[] friendIDs = null;
            // The success flag is ignored, so only the arrival of a non-null id array ends the
            // wait below.
            Action<bool, string[]> friendCallback = (bool success, string[] IDs) =>
            {
                friendIDs = IDs;
            };

            socialWrapper.LoadFacebookFriendIds(socialWrapper.CurrentUser, friendCallback);
            while (friendIDs == null)
                yield return null;

            // An empty friend list short-circuits, and the callback gets a new empty list.
            if (friendIDs.Length == 0)
            {
                callback(new List<MultiplayerPlayer>());
                yield break;
            }

            var friendPlayers = new List<MultiplayerPlayer>();

            if (receptionService.IsInReception)
            {
                foreach (MultiplayerPlayer otherplayer in receptionService.Players)
                {
                    // Only Facebook-type players can match Facebook friend ids. All other account
                    // types are skipped before the id check.
                    if (otherplayer.UserType != MultiplayerPlayer.Type.Facebook)
                        continue;

                    if (friendIDs.Contains(otherplayer.ID))
                    {
                        friendPlayers.Add(otherplayer);
                    }
                }
            }

            callback(friendPlayers);
        }
    }
}
