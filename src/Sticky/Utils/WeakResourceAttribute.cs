using System;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Marks a string field that holds the resource path of an asset of the given type, loaded only when needed.
    /// </summary>
    public class WeakResourceAttribute : PropertyAttribute
    {
        public WeakResourceAttribute(Type type)
        {
        }
    }
}
