using System.Linq;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle {

	/// <summary>
	/// A player of a multiplayer round, instantiated by its owner with the spawn point it was given
	/// (instantiation data: position, forward). The owner's copy puts the selected character there; the
	/// character goes away with this object.
	/// </summary>
	[RequireComponent(typeof(PhotonView))]
	public class MultiplayerPlayerController : MonoBehaviour {

		[SerializeField]
		private CharacterDetails[] characters;

		private PhotonView view;

		protected void Awake() {
			this.view = this.GetComponent<PhotonView>();
			var spawnPosition = (Vector3)this.view.instantiationData[0];
			var spawnForward = (Vector3)this.view.instantiationData[1];

			if (this.view.isMine) {
				this.SpawnCharacter(spawnPosition, spawnForward);
			}
		}

		private void SpawnCharacter(Vector3 spawnPosition, Vector3 spawnForward) {
			var selected = ServiceLocator.Instance.Get<PlayerDataService>().Instance.SelectedCharacter;
			var details = this.characters.First(c => c.ID == selected);

			var characterObject = ContextService.Instantiate(details.Prefab, spawnPosition, Quaternion.LookRotation(spawnForward)) as GameObject;
			characterObject.transform.SetParent(this.transform);
			Debug.Log("[MultiplayerPlayerController] Spawned " + selected + " at " + spawnPosition);
		}

	}

}
