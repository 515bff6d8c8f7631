using UnityEngine;

namespace Uncle
{
    /// <summary>
    /// What the player's save holds for the game as a whole: the character played.
    /// </summary>
    public class PlayerDataInterfaceInstance
    {
        private const string SELECTED_CHARACTER_KEY = "SelectedCharacter";

        public CharacterID SelectedCharacter
        {
            get { return (CharacterID)PlayerPrefs.GetInt(SELECTED_CHARACTER_KEY, (int)CharacterID.Solo); }
            set { PlayerPrefs.SetInt(SELECTED_CHARACTER_KEY, (int)value); }
        }
    }
}
