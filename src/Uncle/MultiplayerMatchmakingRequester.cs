/*
 * Sends one match request to a player through the reception's communicator and waits for that
 * player to confirm it under the same request id. Succesfull and Failed report the outcome to a
 * caller that polls. Leaving the reception or a 6-second timeout fails the attempt. Dispose
 * detaches the handlers and stops the timeout.
 */
using System;

using UnityEngine;
using Sticky.Utils;

namespace Uncle
{
	public class MultiplayerMatchmakingRequester : IDisposable
	{
		private const float TIMEOUT_DURATION = 6; // request-lifetime is 5 seconds, leave a little buffer

		private readonly MultiplayerReceptionService receptionService;
		private readonly CoroutineService coroutineService;

		private bool callbacksRegistered;
		private string requestID;

		public MultiplayerMatchmakingRequester (MultiplayerReceptionService reception, CoroutineService coroutineService)
		{
			receptionService = reception;
			this.coroutineService = coroutineService;
		}

		public bool Busy 
		{
			get
			{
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

		public void RequestPlayer (string requestID, MultiplayerPlayer player)
		{
			this.Failed = false;
			this.Succesfull = false;
			
			// Checked before anything else, because both the request and the confirmation handler
			// go through the communicator.
			if (this.receptionService.Communicator == null)
				throw new Exception("[MultiplayerRandomMatchmaker] No communicator setup in the reception service, this is required!");

			// Outside the reception it fails at once, without subscribing or starting a timeout.
			if (!this.receptionService.IsInReception)
			{
				Debug.Log("[MultiplayerMatchmakingRequester] Unable to request player: Not in the reception!");
				Failed = true;
				return;
			}

			if (!callbacksRegistered)
				RegisterCallbacks();
		
			this.requestID = requestID;
			this.receptionService.Communicator.SendMatchRequest(requestID, player);
			this.coroutineService.StartCoroutine(this.TimeoutRoutine(), this);
		}

		public void Dispose ()
		{
			if (this.callbacksRegistered)
				UnregisterCallbacks();
			
			if (this.coroutineService.HasContext(this))
				this.coroutineService.StopContext(this);
		}

		private void RegisterCallbacks ()
		{
			this.receptionService.LeftReception += OnLeftReception;
			this.receptionService.Communicator.ReceivedConfirmMatchRequest += OnReceivedConfirmMatchRequest;

			this.callbacksRegistered = true;
		}

		private void UnregisterCallbacks ()
		{
			this.receptionService.LeftReception -= OnLeftReception;
			this.receptionService.Communicator.ReceivedConfirmMatchRequest -= OnReceivedConfirmMatchRequest;

			this.callbacksRegistered = false;
		}

		private System.Collections.IEnumerator TimeoutRoutine ()
		{
			Timer timeoutTimer = new Timer(TIMEOUT_DURATION, true);

			while (timeoutTimer)
			{
				yield return null;
			}

			// Once Failed is set here, a late confirmation is ignored, because
			// OnReceivedConfirmMatchRequest requires Busy.
			if (Busy)
			{
				this.Failed = true;
			}
		}

		private void OnReceivedConfirmMatchRequest (string requestID)
		{
			// Ignores confirmations for other request ids and any that arrive after the attempt
			// has ended.
			if (this.Busy && this.requestID == requestID)
			{
				this.Succesfull = true;
			}
		}

		private void OnLeftReception ()
		{
			this.Failed = true;
		}
	}
}
