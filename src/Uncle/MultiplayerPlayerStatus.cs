namespace Uncle {

	/// <summary>
	/// Where a player stands in multiplayer, shared through the player properties.
	/// </summary>
	public enum MultiplayerPlayerStatus : byte {
		Unset = 0x00,
		InReception = 0x01,
		WaitingForRandomOpponent = 0x02,
		Playing = 0x03
	}

}
