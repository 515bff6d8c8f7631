/*
 * Runs the multiplayer game session while the service is started. Start hooks the match's
 * left-match event, or reports leaving at once if no match is active, and switches the game into
 * multiplayer mode. On the authoritative client it also spawns the network communicator, which
 * registers itself here. BeginRound has the authoritative client assign spawn points and send
 * spawn instructions, and on receipt each client instantiates its own player. It also spawns the
 * cars. EndRound destroys the local player and the owned cars. Stop ends any active round and
 * restores single-player mode. Leaving the match is forwarded to the flow through the registered
 * communication channel, so that channel must be set before Start.
 */
using Sticky.Utils;
using Sticky.Utils.Multiplayer.Flow;
using Sticky.Utils.Services;
using System;
using Sticky.Utils.Localization;
using UnityEngine;

namespace Uncle
{
    public class MultiplayerGameService : BasicRunnableService, ICommunicant
    {
        private const string COMMUNICATOR_RESOURCE_PATH = "MultiplayerGameServiceCommunicator";
        private const string PLAYERCONTROLLER_RESOURCE_PATH = "MultiplayerPlayerController";

        public event Action RoundBegun = () => { };

        public event Action RoundEnded = () => { };

        private readonly GameService gameService;
        private readonly MultiplayerMatchService matchService;
        private readonly MultiplayerSpawnPointService spawnPointService;
        private readonly MultiplayerCarManager carService;

        /// <summary>
        /// Set by the flow. OnLeftMatch uses it without a null check, including during Start when
        /// no match is active.
        /// </summary>
        private IEventDispatcher communicationChannel;
        /// <summary>
        /// Filled in when the spawned communicator registers itself. BeginRound and
        /// SendNotification need it to be set.
        /// </summary>
        private MultiplayerGameServiceCommunicator networkCommunicator;

        /// <summary>
        /// Lets Stop know whether EndRound still has to run.
        /// </summary>
        private bool roundActive;
        /// <summary>
        /// The Photon object this client spawned for its player, destroyed again in EndRound.
        /// </summary>
        private GameObject localPlayerInstance;

        public MultiplayerGameService(GameService gameService, MultiplayerMatchService matchService, MultiplayerSpawnPointService spawnPointService,
            MultiplayerCarManager carService)
        {
            this.gameService = gameService;
            this.matchService = matchService;
            this.spawnPointService = spawnPointService;

            this.carService = carService;
        }

        public void RegisterNetworkCommunicator(MultiplayerGameServiceCommunicator networkCommunicator)
        {
            this.networkCommunicator = networkCommunicator;
            networkCommunicator.ReceivedSpawnPlayer += OnReceivedSpawnPlayer;
            networkCommunicator.RecievedNotification += OnReceivedNotification;
        }

        public void RegisterCommunicationChannel(IEventDispatcher communicationChannel)
        {
            this.communicationChannel = communicationChannel;
        }

        public override void Start()
        {
            base.Start();
            if (matchService.IsInMatch)
            {
                matchService.LeftMatch += OnLeftMatch;
            }
            else
            {
                OnLeftMatch(MultiplayerMatchService.LeaveReason.MatchConnectionLost);
            }
            gameService.ChangeMode(GameService.Mode.MultiPlayer);

            //spawn the communicator
            if (matchService.IsAuthoritativeClient)
            {
                PhotonNetwork.InstantiateSceneObject(COMMUNICATOR_RESOURCE_PATH, Vector3.zero, Quaternion.identity, 0, null);
            }
        }

        public void BeginRound()
        {
            Debug.Log("[MultiplayerGameService] Begining round");

            if (matchService.IsAuthoritativeClient)
            {
                Debug.Log("[MultiplayerGameService] Sending spawn instructions to " + matchService.PlayerCount + " players");

                // Spawn points are requested for the current player count and handed out in the
                // order players are listed. For example, with 3 players the first listed player
                // gets the first point.
                var spawnpointEnumerator = spawnPointService.GetSpawnPoints(matchService.PlayerCount).GetEnumerator();

                foreach (var player in matchService.Players)
                {
                    spawnpointEnumerator.MoveNext();
                    var spawnPoint = spawnpointEnumerator.Current;

                    networkCommunicator.SendSpawnPlayer(player.PhotonPlayer, spawnPoint.Position, spawnPoint.Forward);
                }
            }

            // Called on every client. The car manager itself limits spawning to the authoritative
            // client.
            carService.InitializeCars();

            roundActive = true;
            RoundBegun();
        }

        public void SendNotification(string messageKey)
        {
            Debug.Log("[MultiplayerGameService] Sending notification: " + messageKey);
            networkCommunicator.SendNotification(messageKey);
        }

        public void EndRound()
        {
            Debug.Log("[MultiplayerGameService] Ending round");

            // Only the local player's own instance is destroyed. Each client removes its own.
            if (localPlayerInstance != null)
                PhotonNetwork.Destroy(localPlayerInstance);

            carService.DestroyCars();

            roundActive = false;
            RoundEnded();
        }

        public override void Stop()
        {
            base.Stop();
            matchService.LeftMatch -= OnLeftMatch;
            // Ending the round here runs the same cleanup as a normal round end before the mode is
            // switched back.
            if (roundActive)
            {
                EndRound();
            }
            gameService.ChangeMode(GameService.Mode.SinglePlayer);
        }

        private void OnReceivedSpawnPlayer(Vector3 position, Vector3 forward)
        {
            Debug.Log("[MultiplayerGameService] Spawning local player");
            // Position and forward are passed as instantiation data, while the object itself is
            // created at the origin. The receiving controller reads these two values in this
            // order.
            var instantiationData = new object[2] { position, forward };

            localPlayerInstance = PhotonNetwork.Instantiate(PLAYERCONTROLLER_RESOURCE_PATH, Vector3.zero, Quaternion.identity, 0, instantiationData);
        }

        private void OnReceivedNotification(string messageKey)
        {
            Debug.Log("[MultiplayerGameService] Received notification: " + messageKey);

            // The message key is looked up in the Multiplayer localization table.
            var text = new LocalizedStringItem("Multiplayer", messageKey);
            var notification = new AnimatedTimedNotification(1f, 1f, 3f, NotificationType.Normal, text);
            notification.Open();
        }

        private void OnLeftMatch(MultiplayerMatchService.LeaveReason reason)
        {
            Debug.Log("[MultiplayerGameService] Sending left-match event");
            // Leaving, for any reason, becomes a flow event. The reason is not passed on.
            communicationChannel.Invoke<FlowLeftMatchEvent>(new FlowLeftMatchEvent());
        }
    }
}
