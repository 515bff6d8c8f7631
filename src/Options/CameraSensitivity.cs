namespace Options
{
	/// <summary>
	/// From 0 (slowest) to 1 (fastest).
	/// </summary>
	public class CameraSensitivity
	{
		public float Value { get; set; } = 0.5f;
	}
}
