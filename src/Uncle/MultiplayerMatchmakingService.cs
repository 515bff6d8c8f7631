/*
 * Coordinates matchmaking on top of the reception. A client either requests a specific or waiting
 * random opponent, or marks itself as waiting for one, and both sides end up in StartMatch.
 * StartMatch gets them into a shared room and initiates the match. Each step is a coroutine owned
 * by this service that polls a short-lived requester or starter object until it succeeds or fails,
 * then raises MatchMakingSucceeded or MatchMakingFailed. MatchmakingActive stays true while such a
 * step, or the random wait, is in progress.
 */
using System;
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
	public class MultiplayerMatchmakingService : IService
	{
		private readonly MultiplayerConnectionService connectionService;
		private readonly MultiplayerReceptionService receptionService;
		private readonly PhotonCallbackService callbackService;
		private readonly MultiplayerMatchService matchService;
		private readonly CoroutineService coroutineService;

		private bool matchmaking;

		public event Action MatchMakingFailed = delegate {};
		public event Action MatchMakingSucceeded = delegate {};

		public MultiplayerMatchmakingService (MultiplayerConnectionService connectionService, MultiplayerReceptionService receptionService, PhotonCallbackService callbackService, MultiplayerMatchService matchService, CoroutineService coroutineService)
		{
			this.connectionService = connectionService;
			this.receptionService = receptionService;
			this.callbackService = callbackService;
			this.matchService = matchService;
			this.coroutineService = coroutineService;

			// The accepting side starts the match under the accepted request's id, with the
			// requester as target. The requesting side reaches StartMatch from
			// RequestPlayerRoutine once its request is confirmed.
			receptionService.MatchRequestAccepted += (handle =>
			{
				StartMatch(handle.ID, handle.Requester);
			});

			connectionService.Disconnected += OnDisconnected;
		}

		public bool MatchmakingActive 
		{ 
			get;
			private set;
		}

		public MultiplayerPlayer? MatchmakingTarget
		{
			get;
			private set;
		}

		public void FindRandomMatch ()
		{
			Debug.Log("[MultiplayerMatchmakingService] Finding random match..");
			MatchmakingTarget = null;

			MultiplayerPlayer? randomWaitingOpponent = FindWaitingRandomPlayer();

			// With nobody waiting, this client advertises itself through its player status and
			// waits to be requested; MatchmakingActive stays true meanwhile.
			if (randomWaitingOpponent.HasValue)
			{
				Debug.Log("[MultiplayerMatchmakingService] Found waiting random opponnent");
				RequestPlayer(randomWaitingOpponent.Value);
			}
			else
			{
				Debug.Log("[MultiplayerMatchmakingService] No random opponenent found, waiting..");
				MatchmakingActive = true;

				MultiplayerPlayer.GetLocalPlayer().SetStatus(MultiplayerPlayerStatus.WaitingForRandomOpponent);
			}
		}

		public void RequestPlayer (MultiplayerPlayer player)
		{
			Debug.Log("[MultiplayerMatchmakingService] Requesting player: " + player.ID);
			MatchmakingTarget = player;
			coroutineService.StartCoroutine(RequestPlayerRoutine(player), this);
		}

		public void StartMatch (string requestID, MultiplayerPlayer requester)
		{
			Debug.Log("[MultiplayerMatchmakingService] Starting match with id: " + requestID);
			MatchmakingTarget = requester;
			coroutineService.StartCoroutine(StartMatchRoutine(requestID), this);
		}

		public void CancelMatchMaking ()
		{
			Debug.Log("[MultiplayerMatchmakingService] Cancelling matchmaking");
			// Stops every coroutine started under this service's context, then leaves any room,
			// including the reception if that is the current room.
			if (coroutineService.HasContext(this))
				coroutineService.StopContext(this);

			if (PhotonNetwork.inRoom)
				PhotonNetwork.LeaveRoom();

			MatchmakingActive = false;
			MatchmakingTarget = null;
		}

		private System.Collections.IEnumerator RequestPlayerRoutine (MultiplayerPlayer player)
		{
			MatchmakingActive = true;
			string requestID = this.GenerateRequestID();
			
			// The using block disposes the requester on both exits, detaching its handlers and
			// stopping its timeout before the match starts.
			using (MultiplayerMatchmakingRequester requester = new MultiplayerMatchmakingRequester(this.receptionService, this.coroutineService))
			{
				requester.RequestPlayer(requestID, player);
				
				while (requester.Busy)
				{
					yield return null;
				}
				
				if (requester.Failed)
				{
					Debug.Log(string.Format("[MultiplayerMatchmakingService] Requesting player (with request-id: {0}) failed", requestID));
					MatchmakingActive = false;
					MatchMakingFailed();
					yield break;
				}
			}

			// Cleared here and set again by StartMatchRoutine, which uses the same request id as
			// the room name.
			MatchmakingActive = false;
			StartMatch(requestID, player);
		}

		private System.Collections.IEnumerator StartMatchRoutine (string requestID)
		{
			MatchmakingActive = true;

			using (MultiplayerMatchStarter starter = new MultiplayerMatchStarter(this.connectionService, this.receptionService, this.callbackService, this.coroutineService))
			{
				starter.InitiateMatch(requestID);
				
				while (starter.Busy)
				{
					yield return null;
				}
				
				if (starter.Failed)
				{
					Debug.Log(string.Format("[MultiplayerMatchmakingService] Starting match (with id: {0}) failed", requestID));
					MatchmakingActive = false;
					MatchMakingFailed();
					yield break;
				}
			}

			// Runs before MatchMakingSucceeded, so listeners already find the local player marked
			// as playing with zero wins.
			matchService.InitiateMatch();
			
			MatchMakingSucceeded();
			MatchmakingActive = false;
		}

		private MultiplayerPlayer? FindWaitingRandomPlayer ()
		{
			foreach (var player in receptionService.Players)
			{
				// Returns the first opponent advertising a random wait, in the order of the
				// reception's player list.
				if (player.IsOpponent && player.Status == MultiplayerPlayerStatus.WaitingForRandomOpponent)
					return player;
			}

			return null;
		}

		private void OnDisconnected (MultiplayerConnectionService.DisconnectionType disconnectType)
		{
			if (MatchmakingActive)
			{
				Debug.Log("[MultiplayerMatchmakingService] Failed, reason: Disconnected");
				MatchmakingActive = false;

				MatchMakingFailed();
			}
		}

		private string GenerateRequestID ()
		{
			// A fresh GUID string is never empty, so it meets MultiplayerMatchStarter's
			// requirement for a request id.
			return System.Guid.NewGuid().ToString();
		}
	}
}
