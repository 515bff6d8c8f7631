/*
 * Stores a character's unlocked weapon ids as one JSON list under "weaponUnlocks". Ammunition is
 * read per AmmoType under "ammunition_" keys. Each read parses fresh from PlayerPrefs, so callers
 * get a new list or array that they may change without touching the save.
 */
using System;
using System.Collections.Generic;
using Sticky.Utils;

namespace Uncle
{
    /// <summary>
    /// A character's weapons: the ids of those unlocked, and the saved ammunition per AmmoType (-1 where none
    /// was saved).
    /// </summary>
    public class PlayerDataInterfaceWeapon : PlayerData
    {
        public PlayerDataInterfaceWeapon(CharacterID characterId) : base(characterId)
        {
        }

        public IEnumerable<int> WeaponUnlocks
        {
            // Each access parses the stored string again.
            get { return this.LoadWeaponUnlocks(); }
        }

        public int[] Ammunition
        {
            get
            {
                // Index i is cast to AmmoType, so positions match the enum only while its values
                // run from 0 to n − 1.
                var ammunition = new int[Enum.GetValues(typeof(AmmoType)).Length];
                for (int i = 0; i < ammunition.Length; i++)
                {
                    ammunition[i] = this.GetLocalInt("ammunition_" + (AmmoType)i, -1);
                }

                return ammunition;
            }
        }

        /// <summary>
        /// Reads, adds and writes back. An id that is already present leaves the save untouched, so
        /// duplicates never occur.
        /// </summary>
        public void AddWeaponUnlock(int weaponId)
        {
            var weaponUnlocks = this.LoadWeaponUnlocks();
            if (!weaponUnlocks.Contains(weaponId))
            {
                weaponUnlocks.Add(weaponId);
                this.SetLocalString("weaponUnlocks", JSON.ToJson(weaponUnlocks, false));
            }
        }

        private List<int> LoadWeaponUnlocks()
        {
            // A null parse result becomes an empty list, so callers never receive null.
            return JSON.ToObject<List<int>>(this.GetLocalString("weaponUnlocks", string.Empty)) ?? new List<int>();
        }
    }
}
