namespace Uncle {

	/// <summary>
	/// The stage of a match, shared by the master client through the room properties.
	/// </summary>
	public enum MatchState : byte {
		Unset = 0x00,
		Countdown = 0x01,
		Start = 0x02,
		Results = 0x03
	}

}
