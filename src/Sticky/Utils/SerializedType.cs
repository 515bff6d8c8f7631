using System;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// A type chosen in the editor, kept by its full name.
    /// </summary>
    [Serializable]
    public class SerializedType
    {
        [SerializeField]
        private string typeName;

        private SerializedType()
        {
        }

        public SerializedType(Type type)
        {
            this.typeName = type.ToString();
        }

        public static implicit operator Type(SerializedType type)
        {
            return type == null ? null : Reflect.GetType(type.typeName);
        }

        public override string ToString()
        {
            return this.typeName;
        }
    }
}
