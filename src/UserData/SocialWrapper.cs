/*
 * Wraps the Facebook SDK as a service. Initialize runs FB.Init once; a second call made while Init
 * is still running waits for the first one to finish. Login waits for that, logs in, and then
 * loads the user from the Graph API into CurrentUser. LoadFacebookFriendIds reads the friends'
 * ids. Every outcome reaches the caller through a callback with a success flag, and failures are
 * logged as warnings.
 */
using System;
using System.Collections;
using Facebook;
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace UserData
{
    /// <summary>
    /// The game's side of the social sign-in (Facebook): initializes the SDK, logs the user in and out, and
    /// loads the signed-in user and the ids of their friends.
    /// </summary>
    public class SocialWrapper : IService
    {
        /// <summary>
        /// Permissions asked at login; user_friends is needed for the friends edge of the Graph
        /// API.
        /// </summary>
        private const string LOGIN_SCOPE = "public_profile,user_friends";
        /// <summary>
        /// Asks only for id, name and picture, the fields that GraphUser reads.
        /// </summary>
        private const string USER_QUERY = "/me?fields=id,name,picture";
        /// <summary>
        /// Formatted with the user's socialId, the id that FB.UserId gave at login.
        /// </summary>
        private const string FRIENDS_QUERY = "/{0}/friends";

        /// <summary>
        /// True from FB.Init until its completion callback. It stops a second Initialize from
        /// calling Init again and makes that call wait for the first.
        /// </summary>
        private bool initializing;

        /// <summary>
        /// Social sign-in can be offered once the SDK is initialized.
        /// </summary>
        public bool IsAllowed
        {
            get { return FB.IsInitialized; }
        }

        public bool IsLoggedIn
        {
            // Both checks are needed: after FB.Login succeeds, CurrentUser stays null until the
            // user query answers, and it stays null if that query fails.
            get { return FB.IsLoggedIn && this.CurrentUser != null; }
        }

        public SocialUser CurrentUser { get; private set; }

        /// <summary>
        /// DoLogin yields on the returned Coroutine to wait for initialization; the callback gets
        /// whether the SDK ended up initialized.
        /// </summary>
        public Coroutine Initialize(Action<bool> callback = null)
        {
            return CoroutineService.StartCoroutineStatic(this.DoInitialize(callback), this);
        }

        /// <summary>
        /// Initializes first when needed, so this may be called before Initialize.
        /// </summary>
        public void Login(Action<bool> callback)
        {
            CoroutineService.StartCoroutineStatic(this.DoLogin(callback), this);
        }

        public void Logout()
        {
            if (FB.IsInitialized && FB.IsLoggedIn)
            {
                FB.Logout();
            }

            // Cleared even when the SDK is not initialized or is already logged out.
            this.CurrentUser = null;
        }

        public void LoadFacebookFriendIds(SocialUser user, Action<bool, string[]> callback)
        {
            // Checked before any SDK call, so the callback still runs, with false and an empty
            // array, for a null user, a non-Facebook user or no login.
            if (user == null || user.socialPlatform != SocialPlatformId.facebook || !this.IsLoggedIn)
            {
                callback(false, new string[0]);
                return;
            }

            FB.API(string.Format(FRIENDS_QUERY, user.socialId), HttpMethod.GET, result =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    Debug.LogWarning("[SocialWrapper] Loading friends failed: " + result.Error);
                    callback(false, new string[0]);
                    return;
                }

                var friends = JSON.ToObject<GraphFriends>(result.Text);
                // A missing data array gives an empty list of ids, which is still reported as
                // success.
                callback(true, Array.ConvertAll(friends.data ?? new GraphUser[0], friend => friend.id));
            });
        }

        private IEnumerator DoInitialize(Action<bool> callback)
        {
            // When FB is already initialized nothing starts, initializing stays false, and the
            // loop below ends at once.
            if (!FB.IsInitialized && !this.initializing)
            {
                this.initializing = true;
                FB.Init(this.OnInitComplete);
            }

            // Checked once per frame; if OnInitComplete never comes, this coroutine and its
            // callback never finish.
            while (this.initializing)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback(FB.IsInitialized);
            }
        }

        private void OnInitComplete()
        {
            this.initializing = false;
        }

        private IEnumerator DoLogin(Action<bool> callback)
        {
            // Waits for initialization but ignores whether it succeeded, so FB.Login runs either
            // way.
            yield return this.Initialize();

            FB.Login(LOGIN_SCOPE, result =>
            {
                // Success is read from FB.IsLoggedIn, not from the result, so any answer that
                // leaves the SDK logged out is reported as a failure with the result's error.
                if (!FB.IsLoggedIn)
                {
                    Debug.LogWarning("[SocialWrapper] Login failed: " + result.Error);
                    callback(false);
                    return;
                }

                this.LoadCurrentUser(callback);
            });
        }

        private void LoadCurrentUser(Action<bool> callback)
        {
            FB.API(USER_QUERY, HttpMethod.GET, result =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    Debug.LogWarning("[SocialWrapper] Loading the user failed: " + result.Error);
                    callback(false);
                    return;
                }

                var me = JSON.ToObject<GraphUser>(result.Text);
                var user = new SocialUser();
                user.id = me.id;
                user.name = me.name;
                user.socialPlatform = SocialPlatformId.facebook;
                // socialId is the SDK's user id, kept apart from id, which comes from the Graph
                // answer.
                user.socialId = FB.UserId;
                // Falls back to SocialUser.DEFAULT_PICTURE_URL when the answer has no picture or
                // no picture data.
                user.pictureUrl = me.picture != null && me.picture.data != null ? me.picture.data.url : SocialUser.DEFAULT_PICTURE_URL;
                // Set before the callback runs, so the callback already sees IsLoggedIn as true.
                this.CurrentUser = user;
                callback(true);
            });
        }

        #region Graph API answers

        /// <summary>
        /// Shapes of the Graph API JSON that JSON.ToObject fills; the field names follow the keys
        /// of the answers.
        /// </summary>
        private class GraphUser
        {
            public string id;
            public string name;
            public GraphPicture picture;
        }

        private class GraphPicture
        {
            public GraphPictureData data;
        }

        private class GraphPictureData
        {
            public string url;
        }

        private class GraphFriends
        {
            public GraphUser[] data;
        }

        #endregion
    }
}
