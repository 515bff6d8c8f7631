/*
 * Holds the selected-character setting and creates each character's data on first request, then
 * keeps it. It subscribes to weapon-unlock events in its constructor and records each unlock for
 * whichever character is selected when the event fires.
 */
using System.Collections.Generic;
using Sticky.Utils;
using Sticky.Utils.Services;

namespace Uncle
{
    /// <summary>
    /// The player's save: the selected character and each character's data. A weapon unlocked in the game is
    /// kept for the selected character.
    /// </summary>
    public class PlayerDataService : IService
    {
        private readonly PlayerDataInterfaceInstance instance = new PlayerDataInterfaceInstance();
        /// <summary>
        /// Filled lazily by GetCharacterData, so at most one data object exists per character id.
        /// </summary>
        private readonly Dictionary<CharacterID, PlayerDataCharacter> characters = new Dictionary<CharacterID, PlayerDataCharacter>();

        public PlayerDataService()
        {
            GlobalEvents.Subscribe<WeaponUnlockedEvent>(this.OnWeaponUnlocked);
        }

        public PlayerDataInterfaceInstance Instance
        {
            get { return this.instance; }
        }

        public PlayerDataCharacter SelectedCharacterData
        {
            // Resolved on every access, so changing the selected character redirects later reads
            // and unlocks.
            get { return this.GetCharacterData(this.instance.SelectedCharacter); }
        }

        public PlayerDataCharacter GetCharacterData(CharacterID characterId)
        {
            PlayerDataCharacter data;
            // The first call for an id creates and caches its data; later calls return the same
            // object.
            if (!this.characters.TryGetValue(characterId, out data))
            {
                data = new PlayerDataCharacter(characterId);
                this.characters[characterId] = data;
            }

            return data;
        }

        private void OnWeaponUnlocked(WeaponUnlockedEvent evt)
        {
            // The unlock goes to the character selected at the moment of the event, not the one
            // selected when this service was built.
            this.SelectedCharacterData.WeaponInterface.AddWeaponUnlock(evt.WeaponId);
        }
    }
}
