/*
 * Presents the current Photon room as a match. Match state, its start time and the winner are
 * stored in the room's custom properties, so every client reads the same values, and only the
 * master client may write them. InitiateMatch subscribes once to connection and room callbacks and
 * resets the local player. A later disconnect, room loss or departing player unsubscribes and
 * raises LeftMatch with a reason. Queries that need a match throw when the client is outside a
 * room or only in the room named "reception".
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Sticky.Utils.SLinq;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
	public class MultiplayerMatchService : IService
	{
		public enum LeaveReason
		{
			UserChoice = 0,
			OpponentLeft = 1,
			MatchConnectionLost = 2,
			ServerConnectionLost = 3
		}

		private const bool DISCONNECT_ON_LEAVE = true;

		private readonly MultiplayerConnectionService connectionService;
		private readonly PhotonCallbackService callbackService;

		/// <summary>
		/// Prevents the handlers from being subscribed twice; only RegisterCallbacks and
		/// UnregisterCallbacks change it.
		/// </summary>
		private bool callbacksRegistered;

		public event Action MatchInitiated = delegate {};
		public event Action PlayerLeft = delegate {};
		public event Action<LeaveReason> LeftMatch = delegate {};

		public MultiplayerMatchService (MultiplayerConnectionService connectionService, PhotonCallbackService callbackService)
		{
			this.connectionService = connectionService;
			this.callbackService = callbackService;
		}

		public bool IsAuthoritativeClient 
		{
			get
			{
				return PhotonNetwork.isMasterClient;
			}
		}

		public bool IsInMatch 
		{
			get
			{
				// The room named "reception" counts as a Photon room but not as a match, so it is
				// excluded before falling back to inRoom.
				if (PhotonNetwork.room != null && PhotonNetwork.room.name == "reception")
					return false;
				
				return PhotonNetwork.inRoom;
			}
		}

		public int PlayerCount
		{
			get
			{
				if (!IsInMatch)
					throw new Exception("[MultiplayerMatchService] Not connected to a match!");
				
				return PhotonNetwork.room.playerCount;
			}
		}

		public IEnumerable<MultiplayerPlayer> Players
		{
			get
			{
				if (!IsInMatch)
					throw new Exception("[MultiplayerMatchService] Not connected to a match!");
				
				return PhotonNetwork.playerList.Select(pp => new MultiplayerPlayer(pp));
			}
		}

		public IEnumerable<MultiplayerPlayer> Opponents
		{
			get
			{
				if (!IsInMatch)
					throw new Exception("[MultiplayerMatchService] Not connected to a match!");
				
				return Players.Where(mp => mp.IsOpponent);
			}
		}

		public MultiplayerPlayer LocalPlayer
		{
			get
			{
				return new MultiplayerPlayer(PhotonNetwork.player);
			}
		}

		public MultiplayerPlayer? Winner
		{
			get
			{
				// CurrentState throws outside a match, so Winner does too. Otherwise it is null
				// unless the state is Results, the MATCHWINNER key is set and PhotonPlayer.Find
				// returns a player for the stored id.
				if (CurrentState != MatchState.Results)
					return null;
				
				if (PhotonNetwork.room.customProperties.ContainsKey("MATCHWINNER"))
				{
					int winnerPhotonPlayerID = (int) PhotonNetwork.room.customProperties["MATCHWINNER"];
					PhotonPlayer winnerPhotonPlayer = PhotonPlayer.Find(winnerPhotonPlayerID);

					if (winnerPhotonPlayer == null)
						return null;
					
					return new MultiplayerPlayer(winnerPhotonPlayer);
				}

				return null;
			}
		}

		public MatchState CurrentState
		{
			get
			{
				if (!IsInMatch)
					throw new Exception("[MultiplayerMatchService] Not connected to a match!");
				
				if (PhotonNetwork.room.customProperties.ContainsKey("MATCHSTATE"))
				{
					// SetState stores the state as a byte, so it must be unboxed as byte before
					// conversion to MatchState. A room without the key reports Unset.
					byte matchState = (byte) PhotonNetwork.room.customProperties["MATCHSTATE"];
					return (MatchState) matchState;
				}

				return MatchState.Unset;
			}
		}

		public float CurrentStateDuration
		{
			get
			{
				if (!IsInMatch)
					throw new Exception("[MultiplayerMatchService] Not connected to a match!");

				if (PhotonNetwork.room.customProperties.ContainsKey("MATCHSTATE_STARTTIME"))
				{
					double stateStartTime = (double) PhotonNetwork.room.customProperties["MATCHSTATE_STARTTIME"];
					// Elapsed Photon time since SetState stamped the state, clamped at zero. For
					// example, stamped at 100.0 and read at 103.5 gives 3.5 seconds.
					return Mathf.Max(0f, (float) (PhotonNetwork.time - stateStartTime));
				}

				return 0f;
			}
		}

		public void InitiateMatch ()
		{
			// Only requires being in some Photon room, not IsInMatch, because it runs right after
			// the match room is joined.
			if (!PhotonNetwork.inRoom)
				throw new Exception("[MultiplayerMatchService] Need to be inside a room to initiate a match!");

			if (!callbacksRegistered)
				RegisterCallbacks();

			// Marks the local player as playing and resets its win count before MatchInitiated
			// listeners run.
			LocalPlayer.SetStatus(MultiplayerPlayerStatus.Playing);
			LocalPlayer.SetWins(0);

			MatchInitiated();
			Debug.Log("[MultiplayerMatchService] Initialized match.");
		}

		public void SetState (MatchState state)
		{
			if (!IsAuthoritativeClient)
				throw new Exception("[MultiplayerMatchService] Only the master-client can control the state!");

			if (!IsInMatch)
				throw new Exception("[MultiplayerMatchService] Not connected to a match!");

			// State and start time are written in one property update, so CurrentStateDuration on
			// every client is measured from this change.
			Hashtable properties = new Hashtable { { "MATCHSTATE", (byte) state }, { "MATCHSTATE_STARTTIME", PhotonNetwork.time } };
			PhotonNetwork.room.SetCustomProperties(properties);
			Debug.Log("[MultiplayerMatchService] State switched: " + state + " photonTime: " + PhotonNetwork.time.ToString("0.00"));
		}

		public void RegisterWin (MultiplayerPlayer winner)
		{
			if (!IsAuthoritativeClient)
				throw new Exception("[MultiplayerMatchService] Only the master-client can register wins!");

			// Stores the winner's Photon player id, which Winner resolves back through
			// PhotonPlayer.Find, then raises that player's own win count by one.
			PhotonNetwork.room.SetCustomProperties(new Hashtable { { "MATCHWINNER", winner.PhotonPlayer.ID } });
			winner.SetWins(winner.Wins + 1);

			Debug.Log("[MultiplayerMatchService] Registered win for: " + winner.ID);
		}

		public void LeaveMatch (LeaveReason reason)
		{
			// Unsubscribes first, so OnLeftRoom and OnDisconnected, if the leave and disconnect
			// below raise them, don't report a second LeftMatch with a different reason.
			if (callbacksRegistered)
				UnregisterCallbacks();

			if (PhotonNetwork.inRoom)
				PhotonNetwork.LeaveRoom();

			if (connectionService.IsConnected)
				connectionService.Disconnect(DISCONNECT_ON_LEAVE);

			LeftMatch(reason);
		}

		private void RegisterCallbacks ()
		{
			connectionService.Disconnected += OnDisconnected;

			callbackService.PhotonPlayerDisconnected += OnPlayerDisconnected;
			callbackService.LeftRoom += OnLeftRoom;

			callbacksRegistered = true;
		}

		private void UnregisterCallbacks ()
		{
			connectionService.Disconnected -= OnDisconnected;

			callbackService.PhotonPlayerDisconnected -= OnPlayerDisconnected;
			callbackService.LeftRoom -= OnLeftRoom;

			callbacksRegistered = false;
		}

		private void OnLeftRoom ()
		{
			if (callbacksRegistered)
				UnregisterCallbacks();

			Debug.Log("[MultiplayerMatchService] Left room, reason: unknown");
			LeftMatch(LeaveReason.MatchConnectionLost);
		}

		private void OnDisconnected (MultiplayerConnectionService.DisconnectionType disconnectType)
		{
			if (callbacksRegistered)
				UnregisterCallbacks();

			Debug.Log("[MultiplayerMatchService] Left room, reason: server-connection lost");
			LeftMatch(LeaveReason.ServerConnectionLost);
		}

		/// <summary>
		/// A disconnect by any player ends the match for this client. PlayerLeft fires first, then
		/// LeaveMatch unsubscribes, leaves the room, disconnects and reports OpponentLeft.
		/// </summary>
		private void OnPlayerDisconnected (PhotonPlayer player)
		{
			PlayerLeft();
			LeaveMatch(LeaveReason.OpponentLeft);

			Debug.Log("[MultiplayerMatchService] Left room, reason: other-player left");
		}
	}
}
