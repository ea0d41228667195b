using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static helper class to load asset prefabs
/// </summary>
public static class AssetHelper
{
    static string xpUIIconPath = "UI/UIIconExp";

    /// <summary>
    /// Entries are keyed by the exact path string and are never removed for the life of the app.
    /// </summary>
    static Dictionary<string, GameObject> assetCache = new Dictionary<string, GameObject>();

    /// <summary>
    /// Loads asset prefab and stores it in a local dictionary cache
    /// </summary>
    public static GameObject Load(string assetPath)
    {
        if (!assetCache.ContainsKey(assetPath))
        {
            // A path that fails to load, or that is not a GameObject, is cached as null. Later
            // calls return that null without retrying.
            assetCache.Add(assetPath, Resources.Load(assetPath) as GameObject);
        }
        return assetCache[assetPath];
    }

    /// <summary>
    /// Using a cached game object, it instantiates an asset prefab and returns it
    /// </summary>
    public static GameObject InstantiateAsset(string assetPath)
    {
        return GameObject.Instantiate(Load(assetPath));
    }

    /// <summary>
    /// Using a cached game object, it instantiates an asset prefab under a desired parent and returns the instantiated asset.
    /// </summary>
    public static GameObject InstantiateAsset(this string assetPath, Transform parent, bool instantiateInWorldSpace = false)
    {
        GameObject prefab = Load(assetPath);
        return GameObject.Instantiate(prefab, parent, instantiateInWorldSpace);
    }

    /// <summary>
    /// Instantiates an asset prefab. Performs a cast before returning 
    /// </summary>
    public static T InstantiateAsset<T>(this Object prefab, Transform parent, bool instantiateInWorldSpace = false) where T : Object
    {
        // Object.Instantiate returns Object. The as-cast yields null rather than throwing when the
        // clone is not a T.
        var clone = Object.Instantiate(prefab, parent, instantiateInWorldSpace);
        return clone as T;
    }

    public static GameObject InstantiateAsset(this GameObject prefab, Transform parent, bool instantiateInWorldSpace = false)
    {
        // Cloning a GameObject yields a GameObject, so the cast returns the clone itself.
        return InstantiateAsset<GameObject>(prefab, parent, instantiateInWorldSpace);
    }

    public static GameObject InstantiateAsset(string assetPath, Vector3 pos, Quaternion rot)
    {
        // Passing null explicitly selects the four-parameter overload. With three arguments the
        // call would resolve to this method and recurse.
        return InstantiateAsset(assetPath, pos, rot, null);
    }
    /// <summary>
    /// Instantiates an asset prefab at a desired position and rotation
    /// </summary>
    /// <param name="parent">Optional parent for the object</param>
    public static GameObject InstantiateAsset(string assetPath, Vector3 pos, Quaternion rot, Transform parent = null)
    {
        // With a null parent the clone goes to the scene root. pos and rot are in world space.
        return GameObject.Instantiate(Load(assetPath), pos, rot, parent);
    }

    /// <summary>
    /// Instantiates a uixp icon prefab and returns it
    /// </summary>
    public static GameObject InstantiateXPIcon(Transform parent, bool instantiateInWorldSpace = false)
    {
        // This resolves to the string-and-parent overload, so the icon prefab is loaded once and
        // then served from the cache.
        return InstantiateAsset(xpUIIconPath, parent, instantiateInWorldSpace);
    }
}
