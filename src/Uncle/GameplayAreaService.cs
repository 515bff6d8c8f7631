using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// Finds the area of a kind that holds a position, among those in the scene.
	/// </summary>
	public class GameplayAreaService<T> : IService where T : GameplayArea
	{
		public T GetArea(Vector3 position)
		{
			foreach (var area in Object.FindObjectsOfType<T>())
			{
				if (area.Contains(position))
				{
					return area;
				}
			}

			return null;
		}
	}
}
