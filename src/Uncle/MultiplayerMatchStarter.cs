/*
 * Runs one attempt to get two clients into a shared Photon room named after a request id. It
 * leaves the reception if needed, then joins or creates that room once connected to the master
 * server, and succeeds when a second player is present. The outcome is reported through the
 * Succesfull and Failed flags, which a caller polls while Busy. Room errors, disconnects, a
 * mismatched room or a 5-second timeout set Failed. Dispose removes the callbacks and stops the
 * timeout.
 */
using System;

using UnityEngine;
using Sticky.Utils;

namespace Uncle
{
	public class MultiplayerMatchStarter : IDisposable
	{
		private const float TIMEOUT_DURATION = 5;

		private readonly MultiplayerConnectionService connectionService;
		private readonly MultiplayerReceptionService receptionService;
		private readonly PhotonCallbackService callbackService;
		private readonly CoroutineService coroutineService;

		private bool callbacksRegistered;
		private string requestID;

		public MultiplayerMatchStarter (MultiplayerConnectionService connectionService, MultiplayerReceptionService receptionService, PhotonCallbackService callbackService, CoroutineService coroutineService)
		{
			this.connectionService = connectionService;
			this.receptionService = receptionService;
			this.callbackService = callbackService;
			this.coroutineService = coroutineService;
		}

		public bool Busy 
		{
			get
			{
				// True until either outcome flag is set; InitiateMatch clears both to begin a new
				// attempt.
				return !Succesfull && !Failed;
			}
		}

		public bool Succesfull
		{
			get;
			private set;
		}

		public bool Failed
		{
			get;
			private set;
		}

		public void InitiateMatch (string requestID)
		{
			this.Failed = false;
			this.Succesfull = false;

			if (string.IsNullOrEmpty(requestID))
				throw new Exception("[MultiplayerMatchStarter] No request-id provided, this is required!");
		
			if (!callbacksRegistered)
				RegisterCallbacks();

			// Stored before leaving or joining, because OnConnectedToMaster and the room checks
			// read it.
			this.requestID = requestID;

			// Inside the reception, the room join waits for the ConnectedToMaster callback that
			// follows leaving; otherwise the join is attempted at once.
			if (receptionService.IsInReception)
			{
				receptionService.Leave();
			}
			else
			{
				OnConnectedToMaster();
			}

			// Stops any timeout left from an earlier attempt on this instance, so only one runs.
			if (coroutineService.HasContext(this))
				coroutineService.StopContext(this);

			coroutineService.StartCoroutine(TimeoutRoutine(), this);
		}

		public void Dispose ()
		{
			if (this.callbacksRegistered)
				UnregisterCallbacks();

			if (coroutineService.HasContext(this))
				coroutineService.StopContext(this);
		}

		private void RegisterCallbacks ()
		{
			this.connectionService.Disconnected += OnDisconnected;

			this.callbackService.ConnectedToMaster += OnConnectedToMaster;
			this.callbackService.JoinedRoom += OnJoinedRoom;
			this.callbackService.PhotonPlayerConnected += OnPlayerConnected;

			this.callbackService.PhotonJoinRoomFailed += OnFailedToCreateOrJoinRoom;
			this.callbackService.PhotonCreateRoomFailed += OnFailedToCreateOrJoinRoom;

			this.callbacksRegistered = true;
		}

		private void UnregisterCallbacks ()
		{
			this.connectionService.Disconnected -= OnDisconnected;

			this.callbackService.ConnectedToMaster -= OnConnectedToMaster;
			this.callbackService.JoinedRoom -= OnJoinedRoom;
			this.callbackService.PhotonPlayerConnected -= OnPlayerConnected;

			this.callbackService.PhotonJoinRoomFailed -= OnFailedToCreateOrJoinRoom;
			this.callbackService.PhotonCreateRoomFailed -= OnFailedToCreateOrJoinRoom;

			this.callbacksRegistered = false;
		}

		private System.Collections.IEnumerator TimeoutRoutine ()
		{
			Timer timeoutTimer = new Timer(TIMEOUT_DURATION, true);

			while (timeoutTimer)
			{
				yield return null;
			}

			// Only an attempt that is still pending times out, and any room joined so far is left.
			if (this.Busy)
			{
				Debug.Log("[MultiplayerMatchStarter] Failed, reason: Timeout");
				this.Failed = true;

				if (PhotonNetwork.inRoom)
					PhotonNetwork.LeaveRoom();
			}
		}

		private void OnConnectedToMaster ()
		{
			Debug.Log("[MultiplayerMatchStarter] Connected to master, creating room..");

			// JoinOrCreateRoom lets both clients make the same call: whichever arrives first
			// creates the room under the request id, and the other joins it. A false return marks
			// the attempt failed at once.
			if (!PhotonNetwork.JoinOrCreateRoom(this.requestID, null, TypedLobby.Default))
				this.Failed = true;
		}

		private void OnJoinedRoom ()
		{
			// Rejects a JoinedRoom event for any room other than the one named by the request id.
			if (PhotonNetwork.room.name != this.requestID)
			{
				Debug.Log("[MultiplayerMatchStarter] Failed, reason: Request id mismatch");
				this.Failed = true;

				return;
			}

			// 2 players in the room
			if (PhotonNetwork.room.playerCount > 1)
			{
				this.Succesfull = true;
			}
			else
			{
				Debug.Log("[MultiplayerMatchStarter] Created room, waiting for other player");
			}
		}

		private void OnPlayerConnected (PhotonPlayer player)
		{
			// Handles the client that created the room: it succeeds when another player joins,
			// provided the attempt is still open and this is the request's room.
			if (this.Busy && PhotonNetwork.room.name == this.requestID)
			{
				this.Succesfull = true;
			}
		}

		private void OnFailedToCreateOrJoinRoom ()
		{
			Debug.Log("[MultiplayerMatchStarter] Failed, reason: Error creating / joining room");
			this.Failed = true;
		}

		private void OnDisconnected (MultiplayerConnectionService.DisconnectionType disconnectType)
		{
			Debug.Log("[MultiplayerMatchStarter] Failed, reason: Disconnected");
			this.Failed = true;
		}
	}
}
