/*
 * Gives the reception a shared PhotonView for sending match requests and confirmations. On Awake
 * it registers with the reception service. Each send targets one player by RPC, and each received
 * RPC raises an event with the request ID. Match requests also carry the sender wrapped as a
 * MultiplayerPlayer. Both events start with an empty handler, so they can be raised before
 * anything subscribes.
 */
using System;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle {

	[RequireComponent(typeof(PhotonView))]
	public class MultiplayerReceptionCommunicator : MonoBehaviour {

		public event Action<string, MultiplayerPlayer> ReceivedMatchRequest = delegate {  };
		public event Action<string> ReceivedConfirmMatchRequest = delegate {  };

		private PhotonView view;

		protected void Awake() {
			this.view = this.GetComponent<PhotonView>();

			var services = ServiceLocator.Instance;
			services.Get<MultiplayerReceptionService>().RegisterNetworkCommunicator(this);
		}

		[RPC]
		protected void RequestMatch(string requestID, PhotonMessageInfo messageInfo) {
			this.ReceivedMatchRequest(requestID, new MultiplayerPlayer(messageInfo.sender));
		}

		[RPC]
		protected void ConfirmRequest(string requestID, PhotonMessageInfo messageInfo) {
			this.ReceivedConfirmMatchRequest(requestID);
		}

		public void SendMatchRequest(string requestID, MultiplayerPlayer player) {
			this.view.RPC("RequestMatch", player.PhotonPlayer, requestID);
		}

		public void SendConfirmMatch(string requestID, MultiplayerPlayer player) {
			this.view.RPC("ConfirmRequest", player.PhotonPlayer, requestID);
		}

	}

}
