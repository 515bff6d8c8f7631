using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// Gives an object spawned on a route its part in a mission, until cleaned up.
	/// </summary>
	public interface IObjectConfiguration
	{
		void Apply(GameObject obj, Route route);

		void CleanUp();
	}
}
