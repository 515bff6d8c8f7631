using System;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Lets the editor offer the types derived from a base type.
    /// </summary>
    public class TypeDropdownAttribute : PropertyAttribute
    {
        public TypeDropdownAttribute(Type baseType, Type excludedType = null)
        {
        }
    }
}
