// Stand-in for the Photon client and server: the hidden object whose Update delivers what the server answers, one frame later.
using UnityEngine;

namespace Photon
{
	internal sealed class StandInPump : MonoBehaviour
	{
		private void Update()
		{
			PhotonNetwork.StandInUpdate();
		}

		// Only EngineHost.Reset() destroys it (it is kept on level loads): Photon goes back to disconnected with the scene.
		private void OnDestroy()
		{
			PhotonNetwork.StandInReset();
		}
	}
}
