namespace Uncle
{
	/// <summary>
	/// A part of the world where guards take anyone they see or hear for a threat.
	/// </summary>
	public class RestrictedArea : GameplayArea
	{
	}
}
