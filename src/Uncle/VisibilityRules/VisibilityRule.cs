namespace Uncle.VisibilityRules {
	/// <summary>
	/// Tells whether a button of the HUD is to be shown now.
	/// </summary>
	public abstract class VisibilityRule
	{
		public abstract bool Validate ();
	}
}
