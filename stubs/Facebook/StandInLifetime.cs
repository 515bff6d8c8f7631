// Stand-in for the Facebook sign-in SDK: the hidden object made by FB.Init; only EngineHost.Reset() destroys it, and the SDK goes back to not initialized.
using UnityEngine;

namespace Facebook
{
	internal sealed class StandInLifetime : MonoBehaviour
	{
		private void OnDestroy()
		{
			FB.StandInReset();
		}
	}
}
