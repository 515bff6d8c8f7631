/*
 * Registers its world position with the shared EscapePointProvider while enabled and unregisters
 * it when disabled.
 */
using UnityEngine;

namespace Uncle
{
	public class EscapePoint : MonoBehaviour
	{
		private EscapePointProvider escapePointProvider;

		public Vector3 Position { get { return transform.position; } }

		protected void Awake()
		{
			// Fetched in Awake so the provider is in hand before the first OnEnable.
			escapePointProvider = Sticky.Utils.Services.ServiceLocator.Instance.Get<EscapePointProvider>();
		}

		protected void OnEnable()
		{
			escapePointProvider.Register(this);
		}

		protected void OnDisable()
		{
			escapePointProvider.Unregister(this);
		}
	}
}
