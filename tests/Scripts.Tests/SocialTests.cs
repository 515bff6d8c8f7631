/*
 * Tests the social layer against a local account file. The constructor writes an account with one
 * friend and points GAME_SOCIAL_ACCOUNT at it; Dispose clears that variable before running the
 * inherited cleanup. The tests cover picture downloads with a fallback icon, logging in and out
 * through the debugger's GUI buttons, finding friends among players in the multiplayer reception,
 * and objects that depend on social sign-in. Frames and Click advance the engine three fixed steps
 * so callbacks and coroutines finish before the assertions run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Uncle;
using UnityEngine;
using UserData;
using Xunit;

namespace Scripts.Tests
{
    public class SocialTests : EngineTest, IDisposable
    {
        public SocialTests()
        {
            Directory.CreateDirectory(this.DataPath);
            var account = Path.Combine(this.DataPath, "account.json");
            File.WriteAllText(account, "{\"id\":\"me-1\",\"name\":\"Ada\",\"picture\":\"\",\"access_token\":\"token-1\",\"friends\":[{\"id\":\"friend-7\",\"name\":\"Bo\"}]}");
            Environment.SetEnvironmentVariable("GAME_SOCIAL_ACCOUNT", account);
        }

        void IDisposable.Dispose()
        {
            Environment.SetEnvironmentVariable("GAME_SOCIAL_ACCOUNT", null);
            // This class declares only the explicit IDisposable.Dispose, so this call resolves to
            // the Dispose inherited from the base class.
            this.Dispose();
        }

        [Theory]
        [InlineData("/me.png", 2, 3)]
        [InlineData("/missing.png", 1, 1)]
        public void PictureIsDownloadedElseTheDefaultIconShows(string path, int width, int height)
        {
            // Port 0 picks a free port, which the HttpListener takes over once the probe stops.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                server.BeginGetContext(result =>
                {
                    var context = server.EndGetContext(result);
                    byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 2, 0, 0, 0, 3 };
                    // The same bytes are sent for every path, and only /me.png gets status 200, so
                    // the missing path must fall back to the 1 by 1 default icon.
                    context.Response.StatusCode = context.Request.Url.AbsolutePath == "/me.png" ? 200 : 404;
                    context.Response.OutputStream.Write(png, 0, png.Length);
                    context.Response.Close();
                }, null);

                var user = new SocialUser();
                user.pictureUrl = "http://127.0.0.1:" + port + path;
                // The download sets the picture only once it has finished.
                StepUntil(() => typeof(SocialUser).GetField("_picture", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(user) != null);

                // Width and height are compared as one array so a failure shows both values.
                Assert.Equal(new[] { width, height }, new[] { user.picture.width, user.picture.height });
            }
        }

        [Fact]
        public void DebuggerLogsInAndOut()
        {
            // Click presses the debugger's GUI buttons by their labels.
            var debugger = new GameObject("Debugger").AddComponent<SocialDebugger>();
            var wrapper = Get<SocialWrapper>();

            Click("Init");
            Click("Login");
            Assert.True(wrapper.IsLoggedIn);
            // The user name comes from the account file written in the constructor.
            Assert.Equal("Ada", wrapper.CurrentUser.name);
            Click("Logout");

            Assert.False(wrapper.IsLoggedIn);
            // After logout the access token is an empty string, not null.
            Assert.Equal(string.Empty, FB.AccessToken);
        }

        [Theory]
        [InlineData(true, MultiplayerPlayer.Type.Facebook, "friend-7")]
        [InlineData(true, MultiplayerPlayer.Type.Anonymous, "")]
        [InlineData(false, MultiplayerPlayer.Type.Facebook, "")]
        public void FriendsAreTheSignedInFriendsInTheReception(bool loggedIn, MultiplayerPlayer.Type type, string found)
        {
            // Only the third case skips login; the second stays logged in but makes the player
            // anonymous.
            if (loggedIn)
            {
                Get<SocialWrapper>().Login(success => { });
            }
            Get<MultiplayerConnectionService>().Connect();
            Frames();
            Get<MultiplayerReceptionService>().Enter();
            Frames();
            // friend-7 matches the friend listed in the account file. The anonymous call comes
            // after this one, and that case expects no friend.
            MultiplayerPlayer.SetPlayerDataFacebook("friend-7", "Bo", string.Empty, 1, 2, 3);
            if (type == MultiplayerPlayer.Type.Anonymous)
            {
                MultiplayerPlayer.SetPlayerDataAnonymous(1, 2);
            }
            IEnumerable<MultiplayerPlayer> friends = null;

            Get<SocialFriendService>().FindFriends(list => friends = list);
            Frames();

            // Concatenating the IDs gives an empty string when no friend is found.
            Assert.Equal(found, string.Concat(friends.Select(friend => friend.ID)));
        }

        [Fact]
        public void SocialObjectsShowOnceSignInIsAllowed()
        {
            var target = new GameObject("Friends");
            var holder = new GameObject("Holder");
            // The holder starts inactive so its component's Awake and OnEnable wait until the
            // target array has been set by reflection.
            holder.SetActive(false);
            var hider = holder.AddComponent<DisableGameObjectIfSocialDisabled>();
            typeof(DisableGameObjectIfSocialDisabled).GetField("gameObjectsToDeactivate", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(hider, new[] { target });
            holder.SetActive(true);

            // The target is switched off after activation, so the assertion shows the component
            // turning it back on once FB is initialized.
            target.SetActive(false);
            Frames();

            Assert.True(FB.IsInitialized);
            Assert.True(target.activeSelf);
        }

        private static void Click(string button)
        {
            EngineHost.ClickGUIButton(button);
            Frames();
        }

        private static void Frames()
        {
            // Three steps of 0.02 seconds each.
            for (int i = 0; i < 3; i++)
            {
                EngineHost.Step(0.02f);
            }
        }
    }
}
