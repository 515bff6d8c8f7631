/*
 * Keeps named root objects that instances can be placed under while one of them is current.
 * Destroying a context's root takes those instances with it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Groups the objects that a part of the game creates, so that they go away with it.
/// </summary>
public static class ContextService
{
    private static readonly Dictionary<string, GameObject> contexts = new Dictionary<string, GameObject>();
    private static GameObject current;

    public static void CreateContext(string name, bool makeCurrent)
    {
        var root = new GameObject("Context " + name);
        // The dictionary holds one root per name, and reusing a name overwrites its entry.
        contexts[name] = root;
        if (makeCurrent)
        {
            current = root;
        }
    }

    public static void DestroyContext(string name)
    {
        GameObject root;
        if (contexts.TryGetValue(name, out root))
        {
            contexts.Remove(name);
            // Object.Destroy removes the root together with its children, including everything
            // Place parented to it.
            Object.Destroy(root);
        }
    }

    public static Object Instantiate(Object original)
    {
        return Place(Object.Instantiate(original));
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
        return Place(Object.Instantiate(original, position, rotation));
    }

    private static Object Place(Object instance)
    {
        // A component instance is parented through its game object. Other objects, such as assets,
        // are returned without being parented.
        var gameObject = instance as GameObject ?? (instance is Component ? ((Component)instance).gameObject : null);
        if (current != null && gameObject != null)
        {
            // With no current context, the instance stays at the scene root.
            gameObject.transform.SetParent(current.transform);
        }

        return instance;
    }
}
