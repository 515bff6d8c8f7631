using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// Abstract base class of the player camera behaviours.
	/// </summary>
	public abstract class PlayerCameraBehaviour : Sticky.Utils.CameraBehaviour
	{
		protected Transform Trans { get; private set; }
		
		protected PlayerInput Controls { get; private set; }
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		protected void Awake()
		{
			Trans = transform;
			Controls = new PlayerInput();
		}
		
		/// <summary>
		/// Destroy this instance.
		/// </summary>
		protected void OnDestroy()
		{
			if (Controls != null)
			{
				Controls.Dispose();
			}
		}
	}
}
