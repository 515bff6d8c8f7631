namespace UserData {
	/// <summary>
	/// The service a user signed in with.
	/// </summary>
	public enum SocialPlatformId {
		email,
		facebook
	}
}
