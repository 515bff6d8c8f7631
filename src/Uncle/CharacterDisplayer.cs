using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// A part of a menu that shows something of one character, and may follow changes to it.
	/// </summary>
	public abstract class CharacterDisplayer : MonoBehaviour
	{
		[SerializeField]
		protected bool allowUpdate;

		[SerializeField]
		private CharacterID characterId;

		public CharacterID CharacterId
		{
			get { return this.characterId; }
		}
	}
}
