/*
 * Photon delivers its callbacks as messages to components, and Unity delivers OnApplicationPause
 * the same way. Each handler here raises a matching C# event, so classes that are not components
 * can listen. Every event starts with an empty handler, so raising one never needs a null check.
 * Handlers for player joins, leaves and master-client changes also write debug logs before raising
 * their event.
 */
using System;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle {
	/// <summary>
	/// Proxy for photon callbacks as they need to be a MonoBehaviour
	/// </summary>
	public class PhotonCallbackService : MonoBehaviour, IService {

		public event Action ConnectedToMaster = () => {};

		public event Action<DisconnectCause> ConnectionFail = (cause) => {};

		public event Action DisconnectedFromPhoton = () => {};

		public event Action<DisconnectCause> FailedToConnectToPhoton = (cause) => {};

		public event Action JoinedLobby = () => {};

		public event Action JoinedRoom = () => {};

		public event Action CreatedRoom = () => {};

		public event Action LeftLobby = () => {};

		public event Action LeftRoom = () => {};

		public event Action PhotonJoinRoomFailed = () => {};

		public event Action PhotonCreateRoomFailed = () => {};

		public event Action<PhotonPlayer> PhotonPlayerConnected = (player) => {};

		public event Action<PhotonPlayer> PhotonPlayerDisconnected = (player) => {};

		public event Action ReceivedRoomListUpdate = () => {};

		public event Action UpdatedFriendList = () => {};

		public event Action<PhotonPlayer> MasterClientSwitched = (newMasterClient) => {};

		public event Action<bool> ApplicationPaused = (paused) => {};

		#region Callback Events

		protected void OnConnectedToMaster() {
			this.ConnectedToMaster();
		}

		protected void OnConnectionFail(DisconnectCause cause) {
			this.ConnectionFail(cause);
		}

		protected void OnDisconnectedFromPhoton() {
			this.DisconnectedFromPhoton();
		}

		protected void OnFailedToConnectToPhoton(DisconnectCause cause) {
			this.FailedToConnectToPhoton(cause);
		}

		protected void OnJoinedLobby() {
			this.JoinedLobby();
		}

		protected void OnLeftLobby() {
			this.LeftLobby();
		}

		protected void OnLeftRoom() {
			this.LeftRoom();
		}

		protected void OnJoinedRoom() {
			this.LogPlayers();
			this.JoinedRoom();
		}

		protected void OnCreatedRoom() {
			this.CreatedRoom();
		}

		protected void OnPhotonJoinRoomFailed() {
			this.PhotonJoinRoomFailed();
		}

		protected void OnPhotonCreateRoomFailed() {
			this.PhotonCreateRoomFailed();
		}

		/// <summary>
		/// Reads PhotonNetwork.room for the log, so it relies on being inside a room when a player
		/// connects.
		/// </summary>
		protected void OnPhotonPlayerConnected(PhotonPlayer player) {
			// debug
			Debug.Log("[PhotonCallbackService] OnPhotonPlayerConnected: " + player.name + " pcount: " + PhotonNetwork.room.playerCount);

			this.PhotonPlayerConnected(player);
		}

		protected void OnPhotonPlayerDisconnected(PhotonPlayer player) {
			// debug
			Debug.Log("[PhotonCallbackService] OnPhotonPlayerDisconnected: " + player.name + " pcount: " + PhotonNetwork.room.playerCount);
			this.LogPlayers();

			this.PhotonPlayerDisconnected(player);
		}

		protected void OnReceivedRoomListUpdate() {
			this.ReceivedRoomListUpdate();
		}

		protected void OnUpdatedFriendList() {
			this.UpdatedFriendList();
		}

		protected void OnMasterClientSwitched(PhotonPlayer newMasterClient) {
			// debug
			Debug.Log("[PhotonCallbackService] OnMasterClientSwitched to: " + newMasterClient.name + " is master: " + PhotonNetwork.isMasterClient);

			this.MasterClientSwitched(newMasterClient);
		}

		/// <summary>
		/// A Unity message rather than a Photon one. The flag is true when the application pauses
		/// and false when it resumes.
		/// </summary>
		protected void OnApplicationPause(bool paused) {
			this.ApplicationPaused(paused);
		}

		#endregion

		private void LogPlayers() {
		}

		/// <summary>
		/// Orders players by ascending Photon ID. For IDs 2 and 5 it returns a negative value,
		/// putting 2 first.
		/// </summary>
		private int ComparePlayerIds(PhotonPlayer a, PhotonPlayer b) {
			return a.ID.CompareTo(b.ID);
		}

	}

}
