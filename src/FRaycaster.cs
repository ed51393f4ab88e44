using System.Collections.Generic;
using UnityEngine;
using System;


public class FRaycastResult : IComparable<FRaycastResult>
{
    public float Distance;
    public Collider Collider;

    public FRaycastResult( RaycastHit hit )
    {
        Distance = hit.distance;
        Collider = hit.collider;
    }

    public int CompareTo( FRaycastResult other )
    {
        // Orders nearest first when sorted.
        return Distance.CompareTo( other.Distance );
    }
}

//  Copied from Triton.
//  this helper class will, given a Layermask and a screen position, create a list of objects that hit.
//  Is the screen point working based off of the camera that has layer rendering and gets depth ordering
//  and has HDR true?  Ya, i believe so, as it's how all the screen based input operates.
public class FRaycaster
{
    protected RaycastHit[] mHits;
    protected Ray mRay;

    protected List<FRaycastResult> mRaycastResults = new List<FRaycastResult>();
    protected List<GameObject> mGOResults = new List<GameObject>();

    protected int mLayerMask;
    public System.Func<Camera> GetCamera;

    protected bool mSort = true;

    public FRaycaster( int layerMask )
    {
        this.mLayerMask = layerMask;
    }

    public List<FRaycastResult> RaycastResults
    {
        get { return mRaycastResults; }
    }

    public List<GameObject> GOResults
    {
        get { return mGOResults; }
    }

    public int LayerMask
    {
        get{ return mLayerMask; }
        set{ this.mLayerMask = value; }
    }

    public bool Sort
    {
        get{ return mSort; }
        set{ mSort = value; }
    }

    protected virtual void ClearLists()
    {
        mRaycastResults.Clear();
        mGOResults.Clear();
    }

    protected virtual void AddGameObjectResult( GameObject go )
    {
        mGOResults.Add( go );
    }

    //  Created to get around *Triton* inheritence.
    public void GetHits( Vector3 screenPoint )
    {
        //  Reset lists
        ClearLists();

        //  Sanity check and fail fast
        if( GetCamera == null )
        {
            FAssert.Fail( "No GetCamera set up!" );
            return;
        }
        
        var camera = GetCamera();
        if( camera == null )
        {
            FAssert.Fail( "GetCamera returned null!" );
            return;
        }

        // Turn the 2D point into a 3D Ray
        var ray = camera.ScreenPointToRay( screenPoint );

        // Find all hits that match the provided Layer Mask
        mHits = Physics.RaycastAll( ray, 1000, mLayerMask );

        // Since the EventSystem will be nice to have, i'll copy my basic ideas from it here.
        foreach( var t in mHits )
        {
            mRaycastResults.Add( new FRaycastResult( t ) );
        }

        if( mSort )
        {
            mRaycastResults.Sort( );
        }

        for( int i = 0; i < mRaycastResults.Count; i++ )
        {
            // The GameObject list always follows the order of mRaycastResults, sorted or not.
            AddGameObjectResult( mRaycastResults[i].Collider.gameObject );
        }
    }
}
