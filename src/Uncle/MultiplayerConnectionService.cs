/*
 * Manages the Photon connection for multiplayer. Connect registers Photon callbacks once, starts
 * connecting with the multiplayer version string, and runs a watchdog that drops the attempt if it
 * is not ready within the timeout. On the first master-server callback it sets the send rates,
 * starts a periodic health check and raises Connected. Each disconnection raises Disconnected,
 * marked graceful only when it came from an explicit graceful Disconnect call, and stops both
 * coroutines through the shared coroutine context. Pausing the application forces a graceful
 * disconnect.
 */
using Sticky.Utils;
using Sticky.Utils.Services;
using Sticky.Utils.Version;
using System;
using System.Collections;
using UnityEngine;

namespace Uncle
{
    public class MultiplayerConnectionService : IService
    {
        /// <summary>
        /// Applied both to the general send rate and to the serialize send rate once the connection
        /// is up.
        /// </summary>
        private const int SEND_RATE = 10;
        /// <summary>
        /// Time in seconds used both as the connect deadline and as the interval between health
        /// checks.
        /// </summary>
        private const float CONNECTION_TIMEOUT = 5f;

        public event Action Connected = () => { };

        public event Action<DisconnectionType> Disconnected = (a) => { };

        public enum DisconnectionType
        {
            Error,
            Gracefull
        }

        public bool IsConnected
        {
            get { return PhotonNetwork.connectedAndReady; }
        }

        public int Ping { get; private set; }

        private readonly VersionService versionService;
        private readonly PhotonCallbackService callbackService;
        private readonly CoroutineService coroutineService;

        /// <summary>
        /// Stops Connected from being raised, or the update routine from being started, more than
        /// once per connection. It is cleared on each disconnection and on each new connect
        /// attempt.
        /// </summary>
        private bool wasConnected;
        private bool callbacksRegistered;
        /// <summary>
        /// Read only when Photon reports a disconnect. Connect clears it, so a disconnect nobody
        /// asked for is reported as an error.
        /// </summary>
        private bool gracefullDisconnect;

        public MultiplayerConnectionService(VersionService versionService, PhotonCallbackService callbackService, CoroutineService coroutineService)
        {
            this.versionService = versionService;
            this.callbackService = callbackService;
            this.coroutineService = coroutineService;
        }

        /// <summary>
        /// Callbacks are attached only on the first call. When already connected, no new attempt or
        /// watchdog is started.
        /// </summary>
        public void Connect()
        {
            if (!callbacksRegistered)
                RegisterCallbacks();

            if (!IsConnected)
            {
                wasConnected = false;
                Debug.Log("[MultiplayerConnectionService] Connecting to server");
                PhotonNetwork.autoJoinLobby = false;
                PhotonNetwork.ConnectUsingSettings(versionService.MultiplayerVersion);
                coroutineService.StartCoroutine(ConnectTimeoutRoutine(), this);
            }

            gracefullDisconnect = false;
        }

        /// <summary>
        /// Does nothing when not connected. The flag set here is reported later by the disconnect
        /// callback.
        /// </summary>
        public void Disconnect(bool gracefull = true)
        {
            if (IsConnected)
            {
                Debug.Log("[MultiplayerConnectionService] Disconnecting from server");

                gracefullDisconnect = gracefull;
                PhotonNetwork.Disconnect();
            }
        }

        private void RegisterCallbacks()
        {
            callbackService.ConnectedToMaster += OnConnectedToMaster;
            callbackService.DisconnectedFromPhoton += OnDisconnectedFromPhoton;
            callbackService.ApplicationPaused += OnApplicationPaused;

            callbacksRegistered = true;
        }

        private void OnApplicationPaused(bool paused)
        {
            if (paused)
            {
                Disconnect(true);
            }
        }

        /// <summary>
        /// The guard keeps a second master-server callback during the same connection from starting
        /// another update routine or raising Connected again.
        /// </summary>
        private void OnConnectedToMaster()
        {
            if (!wasConnected)
            {
                PhotonNetwork.sendRate = SEND_RATE;
                PhotonNetwork.sendRateOnSerialize = SEND_RATE;

                coroutineService.StartCoroutine(UpdateRoutine(), this);

                Debug.Log("[MultiplayerConnectionService] Connected to server, playercount: " + PhotonNetwork.countOfPlayers);
                Connected();
                wasConnected = true;
            }
        }

        /// <summary>
        /// Stops every coroutine started with this service as context, which includes the timeout
        /// and health-check routines.
        /// </summary>
        private void OnDisconnectedFromPhoton()
        {
            var reason = gracefullDisconnect ? DisconnectionType.Gracefull : DisconnectionType.Error;

            Disconnected(reason);
            wasConnected = false;

            if (coroutineService.HasContext(this))
            {
                coroutineService.StopContext(this);
            }

            Debug.Log("[MultiplayerConnectionService] Disconnected from server, reason: " + reason);
        }

        /// <summary>
        /// Checks the connection each frame while the timer holds. It returns early once connected,
        /// and otherwise disconnects when the timer ends.
        /// </summary>
        private IEnumerator ConnectTimeoutRoutine()
        {
            var t = new Timer(CONNECTION_TIMEOUT);
            while (t)
            {
                if (IsConnected)
                    yield break;
                yield return null;
            }
            if (!IsConnected)
                PhotonNetwork.Disconnect();
        }

        /// <summary>
        /// Every timeout period it compares Photon's network time with the value from the previous
        /// check. For example, 100.00 then 100.05 differ by less than 0.1, so the link counts as
        /// stalled. Otherwise it disconnects when the device has no reachability, and records the
        /// ping when the device is reachable.
        /// </summary>
        private IEnumerator UpdateRoutine()
        {
            double lastPhotonTime = PhotonNetwork.time;
            while (true)
            {
                var t = new Timer(CONNECTION_TIMEOUT);
                while (t)
                {
                    yield return null;
                }

                //if the connection was ok, this value should have changed since 5 seconds, it never updates if the internet connection is lost/bad
                if (Mathf.Abs((float)(PhotonNetwork.time - lastPhotonTime)) < 0.1f)
                {
                    Debug.Log("[MultiplayerConnectionService] Photonnetwork 'time' timeout. " + PhotonNetwork.time);
                    this.Disconnect(false);
                    // The disconnection is reported here directly, with Disconnect(false) having
                    // set the reason to an error. That report also stops this routine's own
                    // context.
                    OnDisconnectedFromPhoton();
                }
                else if (Application.internetReachability == NetworkReachability.NotReachable)
                    this.Disconnect(false);
                else
                    Ping = PhotonNetwork.GetPing();

                lastPhotonTime = PhotonNetwork.time;
            }
        }
    }
}
