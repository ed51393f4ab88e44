// Prefab pool list (Resources/Data/PrefabPool.xml), read by CreateFromXmlFile:
//   <PrefabPool>
//     <Prefab Name="HUD" Path="Prefabs/UI/HUD"/>
//   </PrefabPool>
// Name is the name the game asks for; Path is the prefab under Resources (Path may be left out
// when it equals Name).
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Prefabs by name, loaded when first asked for, and a pool of their instances: GetObject hands out
/// a released instance when there is one and makes a new one otherwise.
/// </summary>
public class FLazyPrefabPool
{
    protected Dictionary<string, string> mPaths = new Dictionary<string, string>();
    protected Dictionary<string, GameObject> mPrefabs = new Dictionary<string, GameObject>();
    protected Dictionary<string, Stack<GameObject>> mFree = new Dictionary<string, Stack<GameObject>>();
    protected Dictionary<GameObject, string> mNames = new Dictionary<GameObject, string>();

    /// <summary>
    /// Reads the pool list at path under Resources (format at the top of this file); a missing file
    /// gives an empty pool.
    /// </summary>
    public static FLazyPrefabPool CreateFromXmlFile(string path)
    {
        FLazyPrefabPool pool = new FLazyPrefabPool();
        XmlElement root = FUtil.LoadXmlAsset(path);
        if (root == null)
        {
            FLog.UnityError("Prefab pool list not found: " + path);
            return pool;
        }
        foreach (XmlElement element in root.Elements())
        {
            string name = element.GetAttrib("Name");
            if (name.Valid())
            {
                pool.mPaths[name] = element.GetAttrib("Path", name);
            }
        }
        return pool;
    }

    /// <summary>
    /// The prefab of that name, or null when the list or Resources has none.
    /// </summary>
    public GameObject GetPrefab(string name)
    {
        GameObject prefab;
        if (mPrefabs.TryGetValue(name, out prefab))
        {
            return prefab;
        }
        string path;
        if (!mPaths.TryGetValue(name, out path))
        {
            FLog.UnityError("Prefab pool has no entry " + name);
            return null;
        }
        prefab = FUtil.LoadPrefab(path);
        if (prefab == null)
        {
            FLog.UnityError("Prefab pool entry " + name + " not found at " + path);
            return null;
        }
        mPrefabs[name] = prefab;
        return prefab;
    }

    /// <summary>
    /// An active instance of the named prefab, or null when there is no such prefab.
    /// </summary>
    public GameObject GetObject(string name)
    {
        Stack<GameObject> free;
        if (mFree.TryGetValue(name, out free))
        {
            while (free.Count > 0)
            {
                GameObject pooled = free.Pop();
                if (pooled != null)
                {
                    pooled.SetActive(true);
                    return pooled;
                }
            }
        }
        GameObject prefab = GetPrefab(name);
        if (prefab == null)
        {
            return null;
        }
        GameObject instance = prefab.Clone();
        instance.name = prefab.name;
        mNames[instance] = name;
        return instance;
    }

    /// <summary>
    /// Takes back an instance made by GetObject: it is deactivated and handed out again later.
    /// Objects that did not come from the pool are destroyed.
    /// </summary>
    public void ReleaseObject(GameObject go)
    {
        string name;
        if (!mNames.TryGetValue(go, out name))
        {
            Object.Destroy(go);
            return;
        }
        go.SetActive(false);
        go.transform.parent = null;
        Stack<GameObject> free;
        if (!mFree.TryGetValue(name, out free))
        {
            free = new Stack<GameObject>();
            mFree[name] = free;
        }
        free.Push(go);
    }
}
