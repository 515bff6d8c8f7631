/*
 * Serializable pair of a string key and a value of type T, with one concrete subclass for each
 * value type stored by Characteristics.
 */
using System;
using UnityEngine;

namespace AI {
    /// <summary>
    /// Key and Value only read and write the serialized fields; nothing checks for empty, null or
    /// duplicate keys.
    /// </summary>
    [Serializable] public class Characteristic<T>
    {
        [SerializeField] private string key;
        [SerializeField] private T value;

        public string Key { get { return key; } set { key = value; } }
        public T Value {
            get { return value; }
            set { this.value = value; }
        }
    }

    [Serializable] public class CharacteristicBool : Characteristic<bool> { }

    [Serializable] public class CharacteristicCurve : Characteristic<AnimationCurve> { }

    [Serializable] public class CharacteristicFloat : Characteristic<float> { }

    [Serializable] public class CharacteristicObject : Characteristic<object> { }

    [Serializable] public class CharacteristicString : Characteristic<string> { }

    [Serializable] public class CharacteristicVector2 : Characteristic<Vector2> { }

    [Serializable] public class CharacteristicVector3 : Characteristic<Vector3> { }
}
