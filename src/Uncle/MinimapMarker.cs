using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// The icon that stands for something on the minimap.
	/// </summary>
	public class MinimapMarker : MonoBehaviour
	{
		[SerializeField]
		private Renderer markerRenderer;

		public Renderer Renderer
		{
			get { return this.markerRenderer; }
		}
	}
}
