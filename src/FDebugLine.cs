/*
 * Draws debug lines as Unity line-topology meshes, split across child mesh objects so that no
 * single mesh reaches cMaxVerts vertices. The Add methods of FDebugLineRenderer pick a mesh object
 * with room and append vertices, colours and index pairs there. ChangePos and ChangeColorsAtRange
 * map a renderer-wide vertex index to one mesh object and a local index. Edits only mark mesh
 * objects dirty, and the data reaches the mesh when Update runs. The root survives scene loads and
 * starts inactive, except for the lazily built Temp renderer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;


public class FDebugLineRenderer : MonoBehaviour {

    protected GameObject mGO = null;
    const int cMaxVerts = 64000;

    protected List<FDebugLineRendererMeshObject> mMeshGOs = new List<FDebugLineRendererMeshObject>();

    protected static FDebugLineRenderer mTemp = null; // A global renderer which is always enabled.

    /// <summary>
    /// Built on first read with no parent and switched on, so it is visible without any setup call.
    /// </summary>
    public static FDebugLineRenderer Temp {
        get
        {
            if (mTemp == null) {
                mTemp = FDebugLineRenderer.Create(null, "Temp");
                mTemp.Enable(true);
            }
            return (mTemp);
        }
    }


    /// <summary>
    /// mGO is set before AddMeshObject because each mesh object parents itself under it. A null
    /// parent leaves the root at the top of the scene.
    /// </summary>
    public static FDebugLineRenderer Create(GameObject parent, string name) {
        GameObject GO = new GameObject(name, typeof(FDebugLineRenderer));
        DontDestroyOnLoad(GO);
        if( parent != null ) {
            GO.transform.parent = parent.transform;
        }
        FDebugLineRenderer instance = GO.GetComponent<FDebugLineRenderer>();
        if( instance != null ) {
            instance.mGO = GO;
        }
        instance.AddMeshObject();
        instance.Enable(false);
        return (instance);
    }

    public void Destroy() {
        for( int i=0; i<mMeshGOs.Count; i++ ) {
            mMeshGOs[i].Destroy();
        }

        if( mGO != null ) {
            GameObject.Destroy( mGO );
            mGO = null;
        }
    }

    protected void AddMeshObject()
    {
        FDebugLineRendererMeshObject object0 = new FDebugLineRendererMeshObject( mGO );
        mMeshGOs.Add( object0 );
    }

    /// <summary>
    /// Returns the first mesh object whose count plus the request stays strictly under cMaxVerts,
    /// otherwise appends a new one. Example: at 63998 vertices, a 2-vertex line gives 64000, which
    /// is not under 64000, so a new mesh object takes it.
    /// </summary>
    protected FDebugLineRendererMeshObject GetOrCreateMeshObject( int newNumVerts )
    {
        for( int i=0; i<mMeshGOs.Count; i++ ) {
            int numVerts = mMeshGOs[ i ].NumVerts;
            if( (numVerts + newNumVerts) < cMaxVerts ) {
                return( mMeshGOs[ i ] );
            }
        }
        AddMeshObject();
        return( mMeshGOs[ mMeshGOs.Count-1 ] );
    }

    /// <summary>
    /// Renderer-wide indices count through mesh objects in list order, using their current sizes.
    /// Example: with sizes 10 and 6, index 12 fails 12 &lt; 10 but meets 12 &lt; 16, giving the
    /// second object and local index 2. Past the total, it returns null with localVertIndex -1.
    /// </summary>
    protected FDebugLineRendererMeshObject GetMeshObjectForVertIndex( int vertIndex, out int localVertIndex )
    {
        localVertIndex = -1;

        int vertIndex0 = 0;
        for( int i=0; i<mMeshGOs.Count; i++ ) {
            int numVerts = mMeshGOs[ i ].NumVerts;
            if( vertIndex < (vertIndex0+numVerts) ) {
                localVertIndex = vertIndex - vertIndex0;
                return( mMeshGOs[ i ] );
            }
            vertIndex0 += numVerts;
        }
        return( null );
    }


    public void AddLine(Vector3 start, Vector3 end, Color startColor, Color endColor)
    {
        FDebugLineRendererMeshObject object0 = GetOrCreateMeshObject( 2 );
        object0.AddLine( start, end, startColor, endColor );       
    }
    
    public void AddLineStrip(Vector3[] points, Color color)
    {
        FDebugLineRendererMeshObject object0 = GetOrCreateMeshObject( points.Length );
        object0.AddLineStrip( points, color );
    }

    public void AddCircle(Vector3 center, float radius, int numSegments, Color color, bool clampToTerrain)
    {
    }
    
    /// <summary>
    /// Draws a 3D cross of three axis lines of length size through point, using six vertices. For
    /// size 2, each line runs from +1 to -1 along its axis.
    /// </summary>
    public void AddPoint(Vector3 point, float size, Color color, bool clampToTerrain)
    {
        float halfSize = size * 0.5f;
        
        AddLine( point + (Vector3.up      * halfSize), point - (Vector3.up      * halfSize), color, color );
        AddLine( point + (Vector3.left    * halfSize), point - (Vector3.left    * halfSize), color, color );
        AddLine( point + (Vector3.forward * halfSize), point - (Vector3.forward * halfSize), color, color );
    }

    public void AddAABB(Bounds bounds, Color color)
    {
        // Corner names give min (0) or max (1) for x, y and z. The twelve lines are the four
        // bottom edges, then the four vertical edges, then the four top edges.
        Vector3 v000 = bounds.min;
        Vector3 v111 = bounds.max;
        Vector3 v001 = new Vector3(v000.x, v000.y, v111.z);
        Vector3 v010 = new Vector3(v000.x, v111.y, v000.z);
        Vector3 v011 = new Vector3(v000.x, v111.y, v111.z);
        Vector3 v100 = new Vector3(v111.x, v000.y, v000.z);
        Vector3 v101 = new Vector3(v111.x, v000.y, v111.z);
        Vector3 v110 = new Vector3(v111.x, v111.y, v000.z);
        AddLine( v000, v001, color, color );
        AddLine( v001, v101, color, color );
        AddLine( v101, v100, color, color );
        AddLine( v100, v000, color, color );
        AddLine( v000, v010, color, color );
        AddLine( v001, v011, color, color );
        AddLine( v101, v111, color, color );
        AddLine( v100, v110, color, color );
        AddLine( v010, v011, color, color );
        AddLine( v011, v111, color, color );
        AddLine( v111, v110, color, color );
        AddLine( v110, v010, color, color );
    }

    public void AddQuadXZ(float startX, float startZ, float endX, float endZ, Color color)
    {
        // Five points, the last repeating the first, close the rectangle at y = 0 as four
        // segments.
        Vector3[] points = new Vector3[5];
        points[0].Set(startX, 0.0f, startZ);
        points[1].Set(   endX, 0.0f, startZ);
        points[2].Set(   endX, 0.0f, endZ);
        points[3].Set(startX, 0.0f, endZ);
        points[4] = points[0];

        AddLineStrip(points, color);
    }

    public void ChangePos( int vertIndex, Vector3 pos )
    {
        int localVertIndex;
        FDebugLineRendererMeshObject object0 = GetMeshObjectForVertIndex( vertIndex, out localVertIndex );
        if( object0 == null ) {
            return;
        }
        object0.ChangePos( localVertIndex, pos );
    }

    public void ChangeColorsAtRange( int startVertIndex, int numVerts, Color color )
    {
        int endVertIndex = startVertIndex + numVerts;
        // Each vertex is looked up separately, so a range may span two mesh objects, and indices
        // beyond the total are skipped.
        for( int i=startVertIndex; i<endVertIndex; i++ ) {
            int localVertIndex;
            FDebugLineRendererMeshObject object0 = GetMeshObjectForVertIndex( i, out localVertIndex );
            if( object0 == null ) {
                continue;
            }
            object0.ChangeColorsAtRange( localVertIndex, 1, color );
        }
    }

    /// <summary>
    /// Empties every mesh object but keeps them, so their GameObjects stay and the next Update
    /// uploads empty meshes.
    /// </summary>
    public void Clear()
    {
        for( int i=0; i<mMeshGOs.Count; i++ ) {
            mMeshGOs[ i ].Clear();
        }
    }

    /// <summary>
    /// Unity calls this each frame only while the root is active, so an inactive renderer keeps its
    /// edits pending until it is enabled.
    /// </summary>
    public void Update()
    {
        for( int i=0; i<mMeshGOs.Count; i++ ) {
            mMeshGOs[ i ].Update();
        }
    }

    public void Enable(bool enable)
    {
        if( mGO != null ) {
            mGO.SetActive( enable );
        }
    }
    
    public bool IsEnabled()
    {
        if( mGO != null ) {
            return( mGO.activeSelf );
        }
        return( false );
    }
}



/// <summary>
/// Owns one child mesh and the lists that feed it. mPoints and mColors hold one entry per vertex at
/// the same index, mIndices holds one index pair per line segment, and mDirty records pending
/// changes for Update.
/// </summary>
public class FDebugLineRendererMeshObject
{
    protected List<Vector3> mPoints;
    protected List<Color> mColors;
    protected List<int> mIndices;
    protected bool mDirty;

    protected GameObject mGO;

    public FDebugLineRendererMeshObject( GameObject parent )
    {
        GameObject container = new GameObject( "DebugLineMesh", typeof( MeshFilter ), typeof( MeshRenderer ) );
        container.transform.parent = parent.transform;
        mGO = container;

        Mesh mesh = new Mesh();
        
        MeshFilter meshFilter = container.GetComponent<MeshFilter>();
        if( meshFilter != null ) {
            meshFilter.sharedMesh = mesh;
        }
        
        MeshRenderer meshRenderer = container.GetComponent<MeshRenderer>();
        Material material = new Material(Shader.Find("VertexColorOnly"));
        if( meshRenderer != null ) {
            meshRenderer.sharedMaterial = material;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;
        }
    
        mPoints = new List<Vector3>();
        mColors = new List<Color>();
        mIndices = new List<int>();
        mDirty = false;
    }

    public int NumVerts
    {
        get {
            return( mPoints.Count );
        }
    }

    public void Destroy() 
    {
        if( mGO != null ) {
            MeshFilter meshFilter = mGO.GetComponent<MeshFilter>();
            if( meshFilter != null && meshFilter.sharedMesh != null ) {
                // A Mesh made with new is a separate Unity object that destroying the GameObject
                // does not free, so it is destroyed first.
                GameObject.Destroy( meshFilter.sharedMesh );
                meshFilter.sharedMesh = null;
            }
            GameObject.Destroy( mGO );
            mGO = null;
        }
    }

    public void AddLine(Vector3 start, Vector3 end, Color startColor, Color endColor) 
    {
        int startPointIndex = mPoints.Count;

        mPoints.Add( start );
        mPoints.Add( end );

        mColors.Add( startColor );
        mColors.Add( endColor );
  
        // Indices point at the two vertices just added. With 4 vertices already present, the
        // segment uses indices 4 and 5.
        mIndices.Add( startPointIndex );
        mIndices.Add( startPointIndex + 1 );
        
        mDirty = true;
    }

    public void AddLineStrip(Vector3[] points, Color color)
    {
        if( points.Length < 2 ) {
            FLog.UnityError( "Invalid AddLineStrip length" );
            return;
        }

        // Each point after the first adds a segment from the previous vertex to it. Example: 3
        // points appended at count 10 give indices 10,11 and 11,12, so n points make n-1 segments.
        int startPointIndex = mPoints.Count;
        for( int i=0; i<points.Length; i++ ) {
            mPoints.Add( points[i] );
            mColors.Add( color );

            if( i>0 ) {
                mIndices.Add( startPointIndex+0 );
                mIndices.Add( startPointIndex+1 );
                startPointIndex++;
            }
        }
        mDirty = true;
    }
    
    public void ChangePos( int vertIndex, Vector3 pos )
    {
        if( vertIndex >= mPoints.Count ) {
            return;
        }
        mPoints[ vertIndex ] = pos;
        mDirty = true;
    }

    public void ChangeColorsAtRange( int startVertIndex, int numVerts, Color color )
    {
        if( startVertIndex >= mColors.Count ) {
            return;
        }
        // Clamps the end to the list size. For example, start 8 and count 5 with 10 colours
        // changes only 8 and 9.
        int endIndex = Mathf.Min( startVertIndex+numVerts, mColors.Count );
        for( int i=startVertIndex; i<endIndex; i++ ) {
            mColors[ i ] = color;
        }
        mDirty = true;
    }

    public void Clear() 
    {
        mPoints.Clear();
        mColors.Clear();
        mIndices.Clear();
        mDirty = true;
    }

    public void Update() 
    {
        if (!mDirty) {
            return;
        }

        if( mGO == null ) {
            return;
        }

        MeshFilter filter = mGO.GetComponent<MeshFilter>();
        if( filter == null ) {
            return;
        }

        Mesh mesh = filter.sharedMesh;
        if( mesh == null ) {
            return;
        }

        // Clearing first drops the old index buffer, so assigning fewer vertices cannot leave
        // indices pointing past the new vertex array.
        mesh.Clear();
        mesh.vertices = mPoints.ToArray();
        mesh.colors   = mColors.ToArray();
        mesh.SetIndices( mIndices.ToArray(), MeshTopology.Lines, 0 );
        mDirty = false;
    }
}
