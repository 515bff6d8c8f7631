/*
 * Wraps a PhotonPlayer and exposes profile and match data kept in its custom properties under
 * fixed string keys. Getters return a default when a key is absent: Anonymous, 0, an empty string
 * or Unset. Enums are stored as bytes and numbers as boxed ints. Static setters write the local
 * player's profile for Facebook or anonymous users. Instance setters write wins or status after
 * checking who may change them. Two wrappers are equal when their Photon player IDs match.
 */
using System;

namespace Uncle {

	public struct MultiplayerPlayer
	{
		/// <summary>
		/// Stored in properties as a byte, so UserType unboxes a byte before converting it.
		/// </summary>
		public enum Type : byte
		{
			Anonymous = 0x00,
			Facebook = 0x01
		}

		private const string TYPE_KEY = "userType";
		private const string LEVEL_KEY = "userLevel";
		private const string SCORE_KEY = "userScore";

		private const string PICTURE_KEY = "userPicture";
		private const string NAME_KEY = "userName";

		private const string RANK_KEY = "userRank";

		private const string WINS_KEY = "userWins";
		private const string STATUS_KEY = "userStatus";

		private readonly PhotonPlayer player;

		public PhotonPlayer PhotonPlayer {
			get {
				return this.player;
			}
		}

		public bool IsLocal {
			get {
				return this.player.isLocal;
			}
		}

		public bool IsOpponent {
			get {
				return !this.player.isLocal;
			}
		}

		public Type UserType {
			get {
				object type;
				if (this.player.customProperties.TryGetValue(TYPE_KEY, out type)) {
					return (Type)(byte)type;
				}
				return Type.Anonymous;
			}
		}

		public int Level {
			get {
				object level;
				if (this.player.customProperties.TryGetValue(LEVEL_KEY, out level)) {
					// Unboxed directly as int, so the property must hold a boxed int. Any other
					// numeric type throws InvalidCastException.
					return (int)level;
				}
				return 0;
			}
		}

		public int Score {
			get {
				object score;
				if (this.player.customProperties.TryGetValue(SCORE_KEY, out score)) {
					return (int)score;
				}
				return 0;
			}
		}

		public int Rank {
			get {
				object rank;
				if (this.player.customProperties.TryGetValue(RANK_KEY, out rank)) {
					return (int)rank;
				}
				return 0;
			}
		}

		/// <summary>
		/// The Photon player name. SetPlayerDataFacebook sets it to the given id, and the anonymous
		/// path leaves it unchanged.
		/// </summary>
		public string ID {
			get {
				return this.player.name;
			}
		}

		public string Name {
			get {
				object name;
				if (this.player.customProperties.TryGetValue(NAME_KEY, out name)) {
					return (string)name;
				}
				return string.Empty;
			}
		}

		public string PictureUrl {
			get {
				object pictureUrl;
				if (this.player.customProperties.TryGetValue(PICTURE_KEY, out pictureUrl)) {
					return (string)pictureUrl;
				}
				return string.Empty;
			}
		}

		public int Wins {
			get {
				object wins;
				if (this.player.customProperties.TryGetValue(WINS_KEY, out wins)) {
					return (int)wins;
				}
				return 0;
			}
		}

		public MultiplayerPlayerStatus Status {
			get {
				object status;
				if (this.player.customProperties.TryGetValue(STATUS_KEY, out status)) {
					return (MultiplayerPlayerStatus)(byte)status;
				}
				return MultiplayerPlayerStatus.Unset;
			}
		}

		public MultiplayerPlayer(PhotonPlayer player) {
			this.player = player;
		}

		/// <summary>
		/// Allowed for the player's own client or the master client. Any other caller throws before
		/// anything is sent.
		/// </summary>
		public void SetWins(int wins) {
			if (!this.player.isLocal && !PhotonNetwork.isMasterClient) {
				throw new Exception("[MultiplayerPlayer] Only the owner of a player or the master-client can set wins!");
			}
			this.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() {
				{ WINS_KEY, wins }
			});
		}

		/// <summary>
		/// Only the local player may change its own status. The value is stored as a byte, which
		/// the Status getter expects.
		/// </summary>
		public void SetStatus(MultiplayerPlayerStatus status) {
			if (!this.player.isLocal)
			{
				throw new Exception("[MultiplayerPlayer] You can only change your own status!");
			}
			this.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() {
				{ STATUS_KEY, (byte)status }
			});
		}

		public static MultiplayerPlayer GetLocalPlayer() {
			return new MultiplayerPlayer(PhotonNetwork.player);
		}

		/// <summary>
		/// Writes all Facebook profile keys in one property update, then sets the player name to
		/// the id that ID returns.
		/// </summary>
		public static void SetPlayerDataFacebook(string id, string name, string pictureUrl, int level, int score, int rank) {
			var hashtable = new ExitGames.Client.Photon.Hashtable() {
				{ TYPE_KEY, (byte)Type.Facebook },
				{ NAME_KEY, name },
				{ PICTURE_KEY, pictureUrl },
				{ LEVEL_KEY, level },
				{ SCORE_KEY, score },
				{ RANK_KEY, rank }
			};

			PhotonNetwork.player.SetCustomProperties(hashtable);
			PhotonNetwork.player.name = id;
		}

		/// <summary>
		/// Only type, level and score are written here. Name, picture and rank are not touched by
		/// this call.
		/// </summary>
		public static void SetPlayerDataAnonymous(int level, int score) {
			var hashtable = new ExitGames.Client.Photon.Hashtable() {
				{ TYPE_KEY, (byte)Type.Anonymous },
				{ LEVEL_KEY, level },
				{ SCORE_KEY, score }
			};
			PhotonNetwork.player.SetCustomProperties(hashtable);
		}

		#region Equals

		/// <summary>
		/// Both sides must wrap a non-null PhotonPlayer. Two default wrappers therefore compare
		/// unequal, and == on them returns false.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			if (obj.GetType() != typeof(MultiplayerPlayer))
			{
				return false;
			}
			if (this.PhotonPlayer == null)
			{
				return false;
			}
			var otherPlayer = (MultiplayerPlayer)obj;
			if (otherPlayer.PhotonPlayer == null)
			{
				return false;
			}
			return this.PhotonPlayer.ID == otherPlayer.PhotonPlayer.ID;
		}

		/// <summary>
		/// Hashes the same Photon ID that Equals compares, and uses 0 when no player is wrapped.
		/// </summary>
		public override int GetHashCode()
		{
			return this.PhotonPlayer != null ? this.PhotonPlayer.ID.GetHashCode() : 0;
		}

		public static bool operator ==(MultiplayerPlayer a, MultiplayerPlayer b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(MultiplayerPlayer a, MultiplayerPlayer b)
		{
			return !a.Equals(b);
		}

		#endregion

	}

}
