/*
 * Runs a shared Photon room named "reception" that acts as a lobby where players exchange match
 * requests. Enter registers connection and room callbacks, then joins or creates the room. Leave
 * unregisters them, leaves the room and raises LeftReception. Disconnecting, leaving the room or
 * failing to create it all lead to Leave. The master client spawns a communicator scene object,
 * which calls back into RegisterNetworkCommunicator. An incoming request becomes the current
 * request and is either accepted at once or raised to listeners. Accepting sends a confirmation
 * back to the requester.
 */
using System;
using System.Collections.Generic;
using Sticky.Utils.SLinq;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle {

	public class MultiplayerReceptionService : IService {
		
		public event Action EnteredReception = () => {};
		public event Action LeftReception = () => {};

		public event Action<MultiplayerMatchRequestHandle> ReceivedMatchRequest = (request) => {};
		public event Action<MultiplayerMatchRequestHandle> MatchRequestAccepted = (request) => {};

		public const string RECEPTION_NAME = "reception";
		public const string COMMUNICATOR_RESOURCE_PATH = "MultiplayerReceptionCommunicator";

		private readonly MultiplayerConnectionService connectionService;
		private readonly PhotonCallbackService callbackService;

		/// <summary>
		/// Keeps callbacks from being subscribed twice. Enter subscribes only while this is false,
		/// and Leave clears it.
		/// </summary>
		private bool callbacksRegistered = false;

		private MultiplayerReceptionCommunicator communicator;
		private MultiplayerMatchRequestHandle currentRequest;

		public MultiplayerReceptionService(MultiplayerConnectionService connectionService, PhotonCallbackService callbackService) {
			this.connectionService = connectionService;
			this.callbackService = callbackService;
		}

		public MultiplayerReceptionCommunicator Communicator {
			get {
				return this.communicator;
			}
		}

		public MultiplayerMatchRequestHandle CurrentRequest {
			get {
				return this.currentRequest;
			}
		}

		public bool IsInReception {
			get {
				if (!PhotonNetwork.inRoom) {
					return false;
				}
				return PhotonNetwork.room.name == RECEPTION_NAME;
			}
		}

		public bool Ready {
			get {
				return this.IsInReception && this.Communicator != null;
			}
		}

		public IEnumerable<MultiplayerPlayer> Players {
			get {
				if (!this.IsInReception) {
					throw new Exception("[MultiplayerReceptionService] Not in the reception!");
				}
				// Wraps every player in the current room. Reading this outside the reception
				// throws.
				return PhotonNetwork.playerList.Select(pp => new MultiplayerPlayer(pp));
			}
		}

		/// <summary>
		/// Each registration adds a new handler to that communicator. A request is ignored outside
		/// the reception or while an earlier request is still valid, so at most one request is
		/// pending at a time.
		/// </summary>
		public void RegisterNetworkCommunicator(MultiplayerReceptionCommunicator communicator) {
			this.communicator = communicator;

			Debug.Log("[MultiplayerReceptionService] Found network communicator");
			communicator.ReceivedMatchRequest += (id, requester) => {
				if (!this.IsInReception) {
					return;
				}
				if (this.currentRequest != null && this.currentRequest.Valid) {
					return;
				}

				Debug.Log("[MultiplayerReceptionService] Received match request with id: " + id);

				this.currentRequest = new MultiplayerMatchRequestHandle(id, requester, this);

				// check auto accept
				var localStatus = MultiplayerPlayer.GetLocalPlayer().Status;
				// A player waiting for a random opponent accepts the request at once, and
				// listeners never see ReceivedMatchRequest for it.
				if (localStatus == MultiplayerPlayerStatus.WaitingForRandomOpponent) {
					this.currentRequest.Accept();
				}
				else {
					this.ReceivedMatchRequest(this.currentRequest);
				}
			};
		}

		public void Enter() {
			if (!this.connectionService.IsConnected) {
				throw new Exception("[MultiplayerReceptionService] You need to be connected to enter the reception!");
			}
			if (this.IsInReception) {
				throw new Exception("[MultiplayerReceptionService] Already in reception!");
			}

			// register on first enter
			if (!this.callbacksRegistered) {
				this.RegisterCallbacks();
			}

			Debug.Log("[MultiplayerReceptionService] Entering reception...");
			// In Photon, maxPlayers 0 means the room has no player limit. If the join call returns
			// false, Leave undoes the callback registration and raises LeftReception.
			if (!PhotonNetwork.JoinOrCreateRoom(RECEPTION_NAME, new RoomOptions() { maxPlayers = 0 }, TypedLobby.Default)) {
				this.Leave();
			}
		}

		/// <summary>
		/// Throws if the handle has expired. The confirmation goes only to the requester, then
		/// MatchRequestAccepted is raised locally.
		/// </summary>
		public void AcceptMatch(MultiplayerMatchRequestHandle handle) {
			if (!handle.Valid) {
				throw new Exception("[MultiplayerReceptionService] Request expired!");
			}
			this.communicator.SendConfirmMatch(handle.ID, handle.Requester);
			this.MatchRequestAccepted(handle);
		}

		/// <summary>
		/// Callbacks are removed before LeaveRoom, so the LeftRoom callback that follows does not
		/// run Leave again. LeftReception is raised even if no room was joined.
		/// </summary>
		public void Leave() {
			if (this.callbacksRegistered) {
				this.UnregisterCallbacks();
			}

			Debug.Log("[MultiplayerReceptionService] Leaving reception...");
			if (PhotonNetwork.inRoom) {
				PhotonNetwork.LeaveRoom();
			}

			this.LeftReception();
		}

		#region Callbacks

		private void RegisterCallbacks() {
			this.connectionService.Disconnected += this.OnDisconnected;
			this.callbackService.PhotonCreateRoomFailed += this.OnCreateRoomFailed;
			this.callbackService.JoinedRoom += this.OnJoinedRoom;
			this.callbackService.CreatedRoom += this.OnCreatedRoom;
			this.callbackService.LeftRoom += this.OnLeftRoom;
			this.callbackService.MasterClientSwitched += this.OnMasterClientSwitched;
			this.callbacksRegistered = true;
		}

		private void UnregisterCallbacks() {
			this.connectionService.Disconnected -= this.OnDisconnected;
			this.callbackService.PhotonCreateRoomFailed -= this.OnCreateRoomFailed;
			this.callbackService.JoinedRoom -= this.OnJoinedRoom;
			this.callbackService.CreatedRoom -= this.OnCreatedRoom;
			this.callbackService.LeftRoom -= this.OnLeftRoom;
			this.callbackService.MasterClientSwitched -= this.OnMasterClientSwitched;
			this.callbacksRegistered = false;
		}

		#endregion

		#region Call Events

		private void OnDisconnected(MultiplayerConnectionService.DisconnectionType disconnectType) {
			this.Leave();
		}

		/// <summary>
		/// The creator of the room is its master client, so it spawns the communicator.
		/// </summary>
		private void OnCreatedRoom() {
			this.CreateCommunicator();
			Debug.Log("[MultiplayerReceptionService] Created reception");
		}

		/// <summary>
		/// Joining any room other than the reception sends this client straight back out through
		/// Leave.
		/// </summary>
		private void OnJoinedRoom() {
			if (this.IsInReception) {
				MultiplayerPlayer.GetLocalPlayer().SetStatus(MultiplayerPlayerStatus.InReception);
				this.EnteredReception();
			}
			else {
				this.Leave();
			}

			// Covers a master client that joined the room without a communicator.
			if (this.communicator == null && PhotonNetwork.isMasterClient) {
				this.CreateCommunicator();
			}

			Debug.Log("[MultiplayerReceptionService] Entered reception, playercount: " + PhotonNetwork.room.playerCount);
		}

		/// <summary>
		/// When the master role moves to this client and no communicator has registered here, the
		/// new master spawns one.
		/// </summary>
		private void OnMasterClientSwitched(PhotonPlayer player) {
			if (PhotonNetwork.isMasterClient) {
				Debug.Log("[MultiplayerReceptionService] Local player became the masterclient");
				if (this.communicator == null) {
					this.CreateCommunicator();
				}
			}
		}

		private void OnLeftRoom() {
			this.Leave();
		}

		private void OnCreateRoomFailed() {
			this.Leave();
		}

		#endregion

		/// <summary>
		/// Photon lets only the master client instantiate scene objects, so other callers throw.
		/// The spawned object's Awake registers it with this service on each client.
		/// </summary>
		private void CreateCommunicator() {
			if (!PhotonNetwork.isMasterClient) {
				throw new Exception("[MultiplayerReceptionService] Only the masterclient can creat the communicator");
			}

			Debug.Log("[MultiplayerReceptionService] Creating communicator");
			PhotonNetwork.InstantiateSceneObject(COMMUNICATOR_RESOURCE_PATH, Vector3.zero, Quaternion.identity, 0, null);
		}

	}

}
