/*
 * Small extension helpers for vectors, transforms, GameObjects and arrays.
 */
using System;
using UnityEngine;

namespace Sticky.Utils
{
    public static class Extensions
    {
        public static Vector3 FlattenY(this Vector3 vector)
        {
            // Drops the vertical part: (1, 2, 3) becomes (1, 0, 3), so the result can be shorter
            // than the input.
            return new Vector3(vector.x, 0f, vector.z);
        }

        public static Vector3 SafeNormalize(this Vector3 vector, Vector3 fallback)
        {
            // Only an exactly zero vector takes the fallback; Unity's normalized returns zero for
            // very short vectors, so those come back as zero.
            return vector.sqrMagnitude > 0f ? vector.normalized : fallback;
        }

        public static Transform GetChildRecursive(this Transform transform, string name)
        {
            // Depth-first over the children in order: a match deep inside an earlier child wins
            // over a direct child that comes later. The transform itself is not checked, and null
            // means no match.
            foreach (Transform child in transform)
            {
                var found = child.name == name ? child : child.GetChildRecursive(name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        public static bool GetActive(this GameObject gameObject)
        {
            // activeSelf ignores the parents, so this can be true while the object is inactive in
            // the hierarchy.
            return gameObject.activeSelf;
        }

        public static bool Contains<T>(this T[] array, T item)
        {
            return Array.IndexOf(array, item) >= 0;
        }

        public static T GetComponentInParents<T>(this GameObject gameObject, Func<T, bool> predicate) where T : Component
        {
            // Starts at the object itself and climbs through each parent; only the first component
            // of type T on each transform is offered to the predicate.
            for (var transform = gameObject.transform; transform != null; transform = transform.parent)
            {
                var component = transform.GetComponent<T>();
                if (component != null && predicate(component))
                {
                    return component;
                }
            }

            return null;
        }

        /// <summary>
        /// Resets local values only, so the world pose still follows the parent.
        /// </summary>
        public static void Reset(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
    }
}
