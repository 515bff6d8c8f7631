namespace Uncle
{
	/// <summary>
	/// The magazine of the explosives: each round is a charge to place.
	/// </summary>
	public class ExplosivesMagazine : Magazine
	{
	}
}
