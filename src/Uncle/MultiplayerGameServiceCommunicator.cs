/*
 * Links a networked object's PhotonView to the game service. On Awake it registers itself with
 * MultiplayerGameService. Outgoing calls become Photon RPCs, and the matching RPC handlers on
 * receiving clients raise the payload again as C# events. It also transfers ownership of the view
 * to any player who asks for it.
 */
using System;

using UnityEngine;
using Sticky.Utils.Services;

namespace Uncle
{
	[RequireComponent (typeof (PhotonView))]
	public class MultiplayerGameServiceCommunicator : MonoBehaviour
	{
		public event Action<Vector3, Vector3> ReceivedSpawnPlayer = delegate {};
		public event Action<string> RecievedNotification = delegate {};

		private PhotonView view;


		protected void Awake ()
		{
			view = GetComponent<PhotonView>();

			var serviceLocator = ServiceLocator.Instance;
			serviceLocator.Get<MultiplayerGameService>().RegisterNetworkCommunicator(this);
		}

		protected void OnOwnershipRequest (object[] viewAndPlayer)
		{
			PhotonView view = viewAndPlayer[0] as PhotonView;
			PhotonPlayer requestingPlayer = viewAndPlayer[1] as PhotonPlayer;
			Debug.Log(string.Format("[MultiplayerNetworkCommunicator] Transfering ownership of view: {0} to player {1}.", view.ToString(), requestingPlayer.ToString()));

			view.TransferOwnership(requestingPlayer.ID);
		}

		public void SendSpawnPlayer (PhotonPlayer target, Vector3 position, Vector3 forward)
		{
			// The RPC name string must match the ReceiveSpawnPlayer method below, and only the
			// target player runs it.
			view.RPC("ReceiveSpawnPlayer", target, position, forward);
		}

		public void SendNotification (string messageKey)
		{
			view.RPC("ReceiveNotification", PhotonTargets.All, messageKey);
		}

		[RPC]
		private void ReceiveSpawnPlayer (Vector3 position, Vector3 forward)
		{
			ReceivedSpawnPlayer(position, forward);
		}

		[RPC]
		private void ReceiveNotification (string messageKey)
		{
			RecievedNotification(messageKey);
		}
	}
}
