using UnityEngine;

/// <summary>
/// A node that carries a Unity GameObject (an effect or a model from a prefab): the object is active
/// while the node is on stage, follows the node's global position each frame, and is destroyed with
/// the node.
/// </summary>
public class FGameObjectNode : FNode
{
    protected GameObject mGameObject;
    protected GameObject mPrefab;
    protected Vector2 mAnchor;
    protected FAnimDef mAnimDef;

    public FGameObjectNode(string prefabPath) : base(prefabPath)
    {
        mPrefab = Resources.Load<GameObject>(prefabPath);
        if (mPrefab == null)
        {
            Debug.LogError("FGameObjectNode: no prefab " + prefabPath);
            return;
        }
        mGameObject = Object.Instantiate(mPrefab);
        mGameObject.SetActive(false);
    }

    public FGameObjectNode(GameObject gameObject, bool cloneGameObject, GameObject prefab) : base(gameObject != null ? gameObject.name : string.Empty)
    {
        mPrefab = prefab;
        mGameObject = cloneGameObject && gameObject != null ? Object.Instantiate(gameObject) : gameObject;
        if (mGameObject != null)
        {
            mGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The animation the object plays: an FAnimRunner on the object runs it.
    /// </summary>
    public FAnimDef AnimDef
    {
        get { return mAnimDef; }
        set
        {
            mAnimDef = value;
            if (mGameObject != null && value != null)
            {
                FUtil.GetOrCreateComponent<FAnimRunner>(mGameObject).AnimDef = value;
            }
        }
    }

    /// <summary>
    /// Where the object's origin sits in the node, as an offset from its centre.
    /// </summary>
    public Vector2 Anchor
    {
        get { return mAnchor; }
        set { mAnchor = value; }
    }

    /// <summary>
    /// The object's size in points; an undocked node is this large.
    /// </summary>
    public Vector2 CanonicalSize
    {
        get { return mSize; }
        set { SetNaturalSize(value); }
    }

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();
        if (mGameObject != null)
        {
            mGameObject.SetActive(true);
            Futile.Instance.RemoveSignalUpdate(HandleUpdate);
            Futile.Instance.AddSignalUpdate(HandleUpdate);
        }
    }

    public override void HandleRemovedFromStage()
    {
        base.HandleRemovedFromStage();
        if (mGameObject != null)
        {
            mGameObject.SetActive(false);
            Futile.Instance.RemoveSignalUpdate(HandleUpdate);
        }
    }

    protected override void HandleUpdate()
    {
        Vector2 global = LocalToGlobal(mAnchor);
        mGameObject.transform.localPosition = new Vector3(global.x, global.y, -sortZ);
        mGameObject.transform.localScale = new Vector3(ScaleX, ScaleY, 1.0f);
    }

    public override void Dispose()
    {
        base.Dispose();
        if (mGameObject != null)
        {
            Object.Destroy(mGameObject);
            mGameObject = null;
        }
    }
}
