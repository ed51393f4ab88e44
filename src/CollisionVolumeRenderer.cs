/*
 * Keeps debug objects for collision volumes in a dictionary keyed by an int id, all under one root
 * GameObject that survives scene loads and starts inactive. Create must run first, since it builds
 * both the root and the dictionary. Enable and IsEnabled only set and read the root's active flag.
 * Destroy removes each item's object, then the root. Sphere objects come from the prefab pool and
 * are tinted per call.
 */
using System.Collections.Generic;
using UnityEngine;


public class FDebugCollisionVolumeItem 
{
    public int mUnitID = -1;
    public GameObject mUnitVolumeGO = null;
    public bool mUpdated = false;

    public FDebugCollisionVolumeItem(){}
}

public class FDebugCollisionVolumeRenderer : MonoBehaviour
{
    protected Dictionary<int, FDebugCollisionVolumeItem> mItems = null;
    protected GameObject mGO = null;
    const float cSphereAlpha = 0.5f;
   
    public FDebugCollisionVolumeRenderer(){}
    
    /// <summary>
    /// Unlike FDebugLineRenderer.Create, parent is used without a null check, so a parent is
    /// required here.
    /// </summary>
    public static FDebugCollisionVolumeRenderer Create(GameObject parent, string name)
    {
        GameObject GO = new GameObject( name, typeof(FDebugCollisionVolumeRenderer) );
        DontDestroyOnLoad( GO );
        GO.transform.parent = parent.transform;
        FDebugCollisionVolumeRenderer instance = GO.GetComponent<FDebugCollisionVolumeRenderer>();
        if( instance != null ) {
            instance.mGO = GO;
            instance.mItems = new Dictionary<int, FDebugCollisionVolumeItem>();
        }
        instance.Enable( false );
        return (instance);
    }
    /// <summary>
    /// Each item's object is destroyed before the dictionary is cleared and dropped, and the root
    /// goes last.
    /// </summary>
    public void Destroy()
    {
        foreach( KeyValuePair<int, FDebugCollisionVolumeItem> si in mItems ) {
            if( si.Value.mUnitVolumeGO != null ) {
                GameObject.DestroyObject( si.Value.mUnitVolumeGO );
                si.Value.mUnitVolumeGO = null;
            }
        }
        mItems.Clear();
        mItems = null;

        if( mGO != null ) {
            GameObject.DestroyObject( mGO );
        }
        mGO = null;
    }
    
    public bool IsEnabled()
    {
        if( mGO != null ) {
            return( mGO.activeSelf );
        }
        return( false );
    }

    public void Enable(bool enable)
    {
        if( mGO != null ) {
            mGO.SetActive(enable);
        }
    }

    public void Update()
    {
    }


    protected GameObject MakeSphereGameObject(Color color)
    {
        GameObject go = FApp.PrefabPool.GetObject("DebugCollisionVolumeSphere");
        
        // Reading renderer.material gives this renderer its own material copy in Unity, so the
        // tint does not reach other pooled spheres.
        MeshRenderer renderer = go.GetComponent<MeshRenderer>();
        if( renderer != null && renderer.material != null ) {
            renderer.material.color = color;
        }

        return go;
    }
}
