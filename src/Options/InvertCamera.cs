/*
 * Holds the player's choice to invert the camera, false until set.
 */
namespace Options
{
	public class InvertCamera
	{
		public bool Value { get; set; }
	}
}
