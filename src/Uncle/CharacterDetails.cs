/*
 * Holds serialized data for one character and keeps its assets only as path strings, turning them
 * into loaded objects through Resources.Load each time a getter is called.
 */
using Sticky.Utils;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Uncle
{
    public class CharacterDetails : ScriptableObjectBase<CharacterDetails>
    {
        [SerializeField] private CharacterID characterId;
        [SerializeField] private SerializedString characterName;
        [SerializeField] private SerializedString characterDescription;
        /// <summary>
        /// A path string, not a direct asset reference; the getters below resolve these paths on
        /// demand.
        /// </summary>
        [SerializeField] [WeakResource(typeof(GameObject))] private string characterPrefab;
        [WeakResource(typeof(Sprite))] [SerializeField] private string[] characterPortraits;
        [WeakResource(typeof(Texture))] [SerializeField] private string[] characterOutfits;

        public CharacterID ID
        {
            get { return characterId; }
        }

        public SerializedString Name
        {
            get { return characterName; }
        }

        public SerializedString Description
        {
            get { return characterDescription; }
        }

        public GameObject Prefab
        {
            // Loads again on every read with no caching, so callers that use it repeatedly should
            // keep the result.
            get { return Resources.Load<GameObject>(characterPrefab); }
        }

        public Sprite GetPortrait(int index)
        {
            // Clamps only from above: with three portraits, index 5 becomes min(5, 2) = 2, so
            // callers must pass a non-negative index and the array must be non-empty.
            index = Mathf.Min(index, characterPortraits.Length - 1);
            return Resources.Load<Sprite>(characterPortraits[index]);
        }

        public Texture GetOutfit(int index)
        {
            // Same upper clamp as GetPortrait, applied to the outfit paths.
            index = Mathf.Min(index, characterOutfits.Length - 1);
            return Resources.Load<Texture>(characterOutfits[index]);
        }

        private T[] GetValues<T>(ResourceHandle<T>[] handles) where T : Object
        {
            T[] values = new T[handles.Length];
            for (int i = 0; i < values.Length; i++)
                values[i] = handles[i].Value;
            return values;
        }
    }
}
