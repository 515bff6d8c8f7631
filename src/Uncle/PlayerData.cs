/*
 * Base for one character's saved data. Subclasses read and write PlayerPrefs through the Local
 * helpers, which prefix every key with the character's id, so characters never share a value.
 * Dispose, Save, Load and ClearData do nothing here; subclasses may override them.
 */
using UnityEngine;

namespace Uncle
{
    /// <summary>
    /// One character's part of the player's save, kept in PlayerPrefs under keys of that character.
    /// </summary>
    public abstract class PlayerData
    {
        /// <summary>
        /// Decides the key prefix for every value this object reads or writes.
        /// </summary>
        protected readonly CharacterID characterId;

        protected PlayerData(CharacterID characterId)
        {
            this.characterId = characterId;
        }

        public virtual void Dispose()
        {
        }

        public virtual void Save()
        {
        }

        public virtual void Load()
        {
        }

        public virtual void ClearData()
        {
        }

        protected void SetLocalInt(string key, int value)
        {
            PlayerPrefs.SetInt(this.LocalKey(key), value);
        }

        protected int GetLocalInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(this.LocalKey(key), defaultValue);
        }

        protected void SetLocalString(string key, string value)
        {
            PlayerPrefs.SetString(this.LocalKey(key), value);
        }

        protected string GetLocalString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(this.LocalKey(key), defaultValue);
        }

        private string LocalKey(string key)
        {
            // For example, key "upgrade_Stealth" for CharacterID.Solo becomes
            // "Solo/upgrade_Stealth".
            return this.characterId + "/" + key;
        }
    }
}
