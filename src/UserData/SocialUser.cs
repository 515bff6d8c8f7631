/*
 * Holds one user's social profile fields and a per-user picture texture that fills itself from a
 * URL. Reading picture the first time creates a private copy of the shared default icon and starts
 * a download, and assigning a different pictureUrl starts another. Each download runs as a
 * coroutine that loads the image into that texture on success and otherwise copies the default
 * icon's pixels back in. The default icon is loaded once from Resources, or is a 1x1 clear texture
 * when none is found.
 */
using System.Collections;
using UnityEngine;
using Sticky.Utils;

namespace UserData {
	public class SocialUser {
		public const string DEFAULT_PICTURE_URL = "";

		/// <summary>
		/// Shared by every user; filled lazily by the defaultIcon getter.
		/// </summary>
		private static Texture2D _defaultIcon;

		public string id = string.Empty;
		public string name = string.Empty;
				
		[JsonName("social_platform")]
		public SocialPlatformId socialPlatform = SocialPlatformId.email;

		[JsonName("social_id")]
		public string socialId = string.Empty;

		/// <summary>
		/// Matched anywhere in the URL, not only at its end.
		/// </summary>
		private static readonly string[] imageExtensions 
			= { ".png",  ".jpg", ".jpeg" };

		[JsonName("picture")]
		[SerializeField]
		private string _pictureUrl = string.Empty;

		private Texture2D _picture;

		public static Texture2D defaultIcon {
			get {
				if( _defaultIcon == null ) {
					_defaultIcon = LoadDefaultIcon( );
				}

				return _defaultIcon;
			}
		}

		public string pictureUrl {
			get {
				return _pictureUrl;
			}
			set {
				// Assigning the same URL again does not start a new download.
				if( _pictureUrl != value ) {
					_pictureUrl = value;
					DownloadPicture( value );
				}
			}
		}

		public Texture2D picture {
			get {
				// Each user gets its own copy, so downloads never write into the shared default
				// icon.
				if( _picture == null ) {
					_picture = CreateUniqueIcon( );
					DownloadPicture( pictureUrl );
				}

				return _picture;
			}
			private set {
				_picture = value;
			}
		}

		#region private stuff

		private static Texture2D LoadDefaultIcon( ) {
			_defaultIcon = Resources.Load( "default_usericon" ) as Texture2D;
			if( _defaultIcon == null ) {
				Debug.LogWarning( string.Format( "[User] No default picture found at '{0}'. Using clear texture instead.", "default_usericon" ) );
				_defaultIcon = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
				_defaultIcon.name = "[User] dummy icon";
				_defaultIcon.SetPixel( 0, 0, Color.clear );
				_defaultIcon.Apply( );
			}
			// Keeps the texture alive across scene loads.
			GameObject.DontDestroyOnLoad( _defaultIcon );

			return _defaultIcon;
		}

		private static Texture2D CreateUniqueIcon( ) {
			var pic = new Texture2D( defaultIcon.width, defaultIcon.height, TextureFormat.ARGB32, false );
			pic.name = "[User icon]";
			pic.SetPixels( defaultIcon.GetPixels( ) );
			pic.Apply( );

			GameObject.DontDestroyOnLoad( pic );
			return pic;
		}

		public static bool IsSupportedImage( string url ) {
			if( string.IsNullOrEmpty( url ) ) {
				return false;
			}
			for( int i = 0 ; i < imageExtensions.Length ; i++ ) {
				// Substring match, so "a.png?size=2" and "x.jpgz" both count as supported.
				if( url.Contains( imageExtensions[ i ] ) ) {
					return true;
				}
			}

			return false;
		}

		private void DownloadPicture( string url ) {
			Coroutines.Run( Download( url ) );
		}

		private IEnumerator Download( string url ) {
			if( IsSupportedImage( url ) ) {
				WWW download = new WWW( url );
				yield return download;

				if( string.IsNullOrEmpty( download.error ) ) {
					download.LoadImageIntoTexture( picture );
					// Skips the reset below, so a downloaded image stays in place.
					yield break;
				} else {
					Debug.LogError( string.Format( "[SocialUser] Error downloading picture for user '{0}' ({1}).", name, url ) );
				}
			}
			// Reached for an unsupported URL or a failed download, so any earlier image is
			// replaced by the default icon's pixels.
			picture.SetPixels32( defaultIcon.GetPixels32( ) );
			picture.Apply( );
		}

		#endregion

		#region Overrides of Object

		public override string ToString( ) {
			return string.Format( "[SocialUser: id={0}, name={1}, social_platform={2}, social_id={3}, picture_url={4}]", id, name, socialPlatform, socialId, pictureUrl );
		}

		#endregion
	}
}
