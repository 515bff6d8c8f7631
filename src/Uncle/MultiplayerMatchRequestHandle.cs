/*
 * Wraps one incoming match request with its id, requester and reception, and tracks whether it was
 * accepted and how long it stays open.
 */
using UnityEngine;

namespace Uncle
{
	public class MultiplayerMatchRequestHandle
	{
		const float REQUEST_LIFETIME = 5f;

		private readonly float timeStamp;
		private readonly string requestID;
		private readonly MultiplayerPlayer requester;
		private readonly MultiplayerReceptionService reception;

		public MultiplayerMatchRequestHandle (string requestID, MultiplayerPlayer requester, MultiplayerReceptionService reception)
		{
			this.timeStamp = Time.unscaledTime;

			this.requestID = requestID;
			this.requester = requester;
			this.reception = reception;
		}

		public float TimeRemaining 
		{
			get
			{
				// Measured in unscaled time from construction, so time scale has no effect. For
				// example, created at 10.0 and read at 12.5 gives 5 - 2.5 = 2.5, and it turns
				// negative after 15.0.
				return REQUEST_LIFETIME - (Time.unscaledTime - this.timeStamp);
			}
		}

		public bool Valid 
		{
			get
			{
				return !Accepted && TimeRemaining > 0;
			}
		}

		public bool Accepted 
		{
			get;
			private set;
		}
	
		public string ID 
		{ 
			get
			{
				return this.requestID;
			}
		}

		public MultiplayerPlayer Requester
		{
			get
			{
				return this.requester;
			}
		}

		public void Accept ()
		{
			// The reception is told before Accepted is set, so while AcceptMatch runs the handle
			// still reports Valid if time remains.
			this.reception.AcceptMatch(this);
			Accepted = true;
		}
	}
}
