/*
 * Decides whether a route may spawn objects in view of the camera.
 */
namespace Uncle
{
	public enum SpawnCondition
	{
		Always,
		OutOfView
	}
}
