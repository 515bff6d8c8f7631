/*
 * Returns the first component of type T found on or below any object carrying the given tag, or
 * null when no tagged object has one.
 */
using UnityEngine;

namespace Sticky.Utils
{
    public static class Hierarchy
    {
        public static T GetComponentWithTag<T>(string tag) where T : Component
        {
            foreach (var gameObject in GameObject.FindGameObjectsWithTag(tag))
            {
                var component = gameObject.GetComponentInChildren<T>();
                if (component != null)
                {
                    return component;
                }
            }

            return null;
        }
    }
}
