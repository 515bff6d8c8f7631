using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// The crosshair sits in the middle of the screen: the view ray goes from the main camera straight ahead.
	/// </summary>
	public static class CrosshairManager
	{
		public static Ray GetViewRay()
		{
			Transform camera = Camera.main.transform;
			return new Ray(camera.position, camera.forward);
		}
	}
}
