using System.Linq;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// Puts the selected character into the world at the spawner's place, and takes it out again. It spawns the
	/// character when the scene starts.
	/// </summary>
	public class CharacterSpawner : MonoBehaviour
	{
		[SerializeField]
		private CharacterDetails[] characters;

		private GameObject character;

		public void SpawnCharacter(bool destroyExisting)
		{
			if (this.character != null)
			{
				if (!destroyExisting)
				{
					return;
				}

				this.DestroyExistingCharacter();
			}

			var selected = ServiceLocator.Instance.Get<PlayerDataService>().Instance.SelectedCharacter;
			var details = this.characters.First(c => c.ID == selected);
			this.character = ContextService.Instantiate(details.Prefab, this.transform.position, this.transform.rotation) as GameObject;
			foreach (var remapper in this.character.GetComponentsInChildren<ICharacterRemapper>(true))
			{
				remapper.PreSpawn();
				remapper.PostSpawn(this.character, this.character);
			}
			Debug.Log("[CharacterSpawner] Spawned " + selected);
		}

		public void DestroyExistingCharacter()
		{
			if (this.character != null)
			{
				this.character.SetActive(false);
				Destroy(this.character);
				this.character = null;
			}
		}

		protected void Start()
		{
			this.SpawnCharacter(false);
		}
	}
}
