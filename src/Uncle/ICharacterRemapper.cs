using UnityEngine;

namespace Uncle {
    /// <summary>
    /// A part of a character that refers to bones of its model: told before the model is swapped, and after, with the
    /// new model and its root bone.
    /// </summary>
    public interface ICharacterRemapper {
        void PreSpawn();

        void PostSpawn(GameObject model, GameObject rootBone);
    }
}
