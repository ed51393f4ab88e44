/*
 * Pools prefab instances by name so objects can be reused instead of being created and destroyed.
 * Awake makes this component the FApp.ObjectManager singleton, keeps it across scene loads and
 * fills the pools from the "ObjectPool" XML asset; all the static methods reach the pools through
 * that singleton. AddPrefab instantiates instances and releases each into its FObjectList.
 * GetObject pops the most recently released instance and ReleaseObject pushes one back. Pools
 * flagged KeepActive park their objects far away with frozen physics instead of deactivating them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

///////////////////////////////////////////////////////////////////////

public class FObjectManager : MonoBehaviour
{
    /// <summary>
    /// Indexed by the values stored in both dictionaries below.
    /// </summary>
    protected List<FObjectList> ObjectLists = new List<FObjectList>();
    /// <summary>
    /// Maps a pool key (the prefab name after its last '/') to its list index.
    /// </summary>
    protected Dictionary<string, int> PrefabIndexNames = new Dictionary<string, int>();
    /// <summary>
    /// Maps every instance created by AddPrefab to its pool's list index; ReleaseObject rejects
    /// objects not found here.
    /// </summary>
    protected Dictionary<GameObject, int> PrefabIndices = new Dictionary<GameObject, int>();

    ///////////////////////////////////////////////////////////////////////

    void Awake()
    {
        FApp.ObjectManager = this;
        DontDestroyOnLoad(gameObject);

        var root = FUtil.LoadXmlAsset("ObjectPool");
        if (root == null)
        {
            FLog.UnityError("Failed to load/parse object pool file");
            return;
        }
        LoadXml(root);
    }

    /// <summary>
    /// Entries missing a name, a parsable count or a prefab under Resources/Prefabs are logged and
    /// skipped. The method returns true regardless.
    /// </summary>
    public bool LoadXml(System.Xml.XmlElement root)
    {
        bool ret = true;

        foreach (System.Xml.XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != System.Xml.XmlNodeType.Element)
                continue;
            var itemElement = (node as System.Xml.XmlElement);

            var itemName = itemElement.GetAttribute("name");
            if (itemName == null || itemName.Length == 0)
            {
                FLog.UnityError("missing name in object pool");
                continue;
            }
            int itemCount = 0;
            if (!FParse.TryParseInt(itemElement.GetAttribute("count"), ref itemCount))
            {
                FLog.UnityError("missing count in object pool for " + itemName);
                continue;
            }

            var itemPrefab = Resources.Load("Prefabs/" + itemName) as GameObject;
            if (itemPrefab == null)
            {
                FLog.UnityError("could not load prefab " + itemName);
                continue;
            }

            // Only the last path segment becomes the pool key. Example: "Props/Crate" loads
            // "Prefabs/Props/Crate" and registers as "Crate".
            int delimPos = itemName.LastIndexOf('/');
            if (delimPos > 0)
            {
                itemName = itemName.Substring(delimPos + 1);
            }

            bool keepActive = itemElement.GetAttrib("KeepActive", false);
            bool reparent = itemElement.GetAttrib("Reparent", true);

            AddPrefab(itemName, itemPrefab, itemCount, keepActive, reparent);

            int autoMagnetCount = itemElement.GetAttrib("AutoMagnetCount", 0);
            if (autoMagnetCount > 0)
            {
                GameObject autoVariation = CreateAutoMagnetVariation(itemPrefab);
                AddPrefab(autoVariation.name, autoVariation, autoMagnetCount, keepActive, reparent);
            }
        }

        return ret;
    }

	public static GameObject CreateAutoMagnetVariation(GameObject originalPrefab)
	{
		GameObject ret = null;

	    return ret;
	}

    /// <summary>
    /// A new name creates a pool whose kinematic flag is copied from the template's Rigidbody, so
    /// GetObject can restore it later. A known name reuses its pool, keeps that pool's original
    /// flags and only adds instances. Returns the pool index.
    /// </summary>
    public static int AddPrefab(string name, GameObject templateObject, int count, bool keepActive, bool reparent)
    {
        int index = -1;
        if (!FApp.ObjectManager.PrefabIndexNames.TryGetValue(name, out index))
        {
            index = FApp.ObjectManager.ObjectLists.Count;
            FApp.ObjectManager.PrefabIndexNames.Add(name, index);

            Rigidbody rb = templateObject.transform.GetComponent<Rigidbody>();
            bool kinematic = false;
            if (rb != null && rb.isKinematic)
            {
                kinematic = true;
            }
            FApp.ObjectManager.ObjectLists.Add( new FObjectList(templateObject, keepActive, kinematic, reparent) );
        }

        for (int i = 0; i < count; ++i)
        {
            var instance = GameObject.Instantiate(templateObject) as GameObject;
            
            // The instance must be registered before ReleaseObject, which looks it up here to find
            // its pool.
            FApp.ObjectManager.PrefabIndices.Add(instance, index);
            instance.transform.parent = FApp.ObjectManager.transform;

            ReleaseObject(instance);
        }

        return index;
    }

	/// <summary>
	/// Returns null when the manager is absent, the name is unknown, or the pool is empty and
	/// growPoolIfNeeded is false. The last idle instance is taken, so each pool behaves as a stack.
	/// </summary>
	public static GameObject GetObject(string name, bool growPoolIfNeeded = false, Vector3? position = default(Vector3?))
    {
        int id = -1;
        
        if (FApp.ObjectManager == null || !FApp.ObjectManager.PrefabIndexNames.TryGetValue(name, out id))
        {
            return null;
        }

        FObjectList objectList = FApp.ObjectManager.ObjectLists[id];

        int index = objectList.Objects.Count - 1;
        if (index < 0)
        {
            if (!growPoolIfNeeded)
            {
                return null;
            }
            // Growing adds exactly one idle instance, which is then at index 0.
            AddPrefab(name, FApp.ObjectManager.ObjectLists[id].Prefab, 1, objectList.KeepActive, objectList.Reparent);
            index = 0;
        }
        GameObject go = FApp.ObjectManager.ObjectLists[id].Objects[index];

        FApp.ObjectManager.ObjectLists[id].Objects.RemoveAt(index);
        
        if (!objectList.KeepActive)
        {
            if (objectList.Reparent)
            {
                go.transform.parent = null;
            }
            if (position != null)
            {
                go.transform.position = position.Value;            
            }
            go.SetActive(true);
        }
        else
        {
            if (objectList.Reparent)
            {
                go.transform.parent = null;
            }
            if (position != null)
            {
                go.transform.position = position.Value;
            }
            // Restores the template's kinematic setting, which ReleaseObject forced to true while
            // the object was parked.
            Rigidbody rb = go.transform.GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.isKinematic = objectList.IsKinematic;
            }            
        }

        RecursiveNotifyGet(go);
        return go;
    }

    /// <summary>
    /// Returns false for objects this manager did not create. Handlers are notified before the
    /// object is deactivated or moved.
    /// </summary>
    public static bool ReleaseObject(GameObject o)
    {
        int id = -1;
        if (FApp.ObjectManager == null || !FApp.ObjectManager.PrefabIndices.TryGetValue(o, out id))
        {
            return false;
        }

        RecursiveNotifyRelease(o);

        FObjectList objectList = FApp.ObjectManager.ObjectLists[id];

        if (!objectList.KeepActive)
        {
            o.SetActive(false);
            if (objectList.Reparent)
            {
                o.transform.parent = FApp.ObjectManager.transform;
            }
        }
        else
        {
            // Parks each idle object at its own spot. Example: pool 3 holding 4 idle objects puts
            // this one at (-994, -992, 0).
            o.transform.position = new Vector3(-1000.0f + 2.0f * id, -1000.0f + 2.0f * objectList.Objects.Count, 0.0f);

            Rigidbody rb = o.transform.GetComponent<Rigidbody>();
            if (rb != null && !rb.isKinematic)
            {
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.isKinematic = true;
                rb.Sleep();                
            }
            if (objectList.Reparent)
            {
                o.transform.parent = FApp.ObjectManager.transform;
            }
        }

        // Materials are reset against the pool's prefab before the object becomes available again.
        o.ResetMaterialsRecursive(objectList.Prefab);

        objectList.Objects.Add(o);
        return true;
    }

	/// <summary>
	/// Notifies the object first, then its children depth-first.
	/// </summary>
	public static void RecursiveNotifyGet(GameObject o)
    {
        var scr = o.GetComponent<FObjectManagerEventHandler>();
        if (scr != null)
        {
            scr.OnGetObject(); 
        }

        foreach (Transform t in o.transform)
        {
            RecursiveNotifyGet(t.gameObject);
        }
    }

	public static void RecursiveNotifyRelease(GameObject o)
    {
        var scr = o.GetComponent<FObjectManagerEventHandler>();
        if (scr != null)
        {
            scr.OnReleaseObject();
        }

        foreach (Transform t in o.transform)
        {
            RecursiveNotifyRelease(t.gameObject);
        }
    }

    /// <summary>
    /// Returns the existing handler or adds one, so callers can subscribe to get and release
    /// notifications.
    /// </summary>
    public static FObjectManagerEventHandler GetEventHandler(GameObject target)
    {
        var handler = target.GetComponent<FObjectManagerEventHandler>();
        if (handler != null)
        {
            return handler;
        }

        handler = target.AddComponent<FObjectManagerEventHandler>();
        return handler;
    }

    /// <summary>
    /// Does not grow the pool, so it returns null once the pool is empty. The sound set is played
    /// at the given position.
    /// </summary>
    public static GameObject Spawn(string name, Vector3 position, bool playParticles = true, string soundSet = null)
    {
        GameObject go = GetObject(name);
        if (go == null)
        {
            return null;
        }
        go.transform.position = position;

        if (playParticles)
        {
            go.PlayParticleSystemsAndTrailsRecursive();
        }

        FApp.SoundManager.PlaySoundSetAtPoint(soundSet, position, 1.0f, 1.0f, false, true);

        return go;
    }
}
