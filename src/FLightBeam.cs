using UnityEngine;

/// <summary>
/// A beam of light drawn from a unit along its facing: a start sprite at the origin, a middle
/// sprite stretched along the beam and an end sprite where it stops, at its full length or at the
/// first wall or unit in the way. The sprites come from the owner's sprite sheets.
/// </summary>
public class FLightBeam
{
    protected FUnit mOwner;
    protected float mMaxDistance;
    protected GameObject mGO;
    protected SpriteRenderer mStart;
    protected SpriteRenderer mMiddle;
    protected SpriteRenderer mEnd;

    public FLightBeam(FUnit owner, bool startVisible, string startSprite, string middleSprite, string endSprite, float maxDistance)
    {
        mOwner = owner;
        mMaxDistance = maxDistance;

        mGO = new GameObject(owner.Name + ".LightBeam");
        if (owner.Room != null)
        {
            mGO.transform.parent = owner.Room.gameObject.transform;
        }
        mStart = CreatePart("Start", startSprite);
        mMiddle = CreatePart("Middle", middleSprite);
        mEnd = CreatePart("End", endSprite);

        SetVisible(startVisible);
    }

    protected SpriteRenderer CreatePart(string partName, string spriteName)
    {
        GameObject part = new GameObject(partName);
        part.transform.parent = mGO.transform;
        SpriteRenderer renderer = part.AddComponent<SpriteRenderer>();
        renderer.sprite = Resources.Load<Sprite>("SpriteSheets/" + mOwner.ProtoUnit.VisualName + "/" + spriteName);
        renderer.sortingOrder = FTile.cFXSortOrder;
        return renderer;
    }

    /// <summary>
    /// Lays the beam out from origin along the owner's facing. Triggers, the owner and ignoreUnit
    /// do not stop it; impassable terrain and other units do.
    /// </summary>
    public void Update(float deltaTime, Vector2 origin, FUnit ignoreUnit)
    {
        Vector2 direction = mOwner.Forward();
        float length = mMaxDistance;
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(origin, direction, mMaxDistance))
        {
            if (hit.collider.isTrigger)
            {
                continue;
            }

            FTile tile = mOwner.World.GetTileFromGO(hit.collider.gameObject);
            FUnit unit = mOwner.World.GetUnitFromGO(hit.collider.gameObject);
            bool blocks = (tile != null && !tile.TerrainPassable) ||
                          (unit != null && unit != mOwner && unit != ignoreUnit);
            if (blocks)
            {
                length = Vector2.Distance(origin, hit.point);
                break;
            }
        }

        // The sprites are drawn pointing right; the facing is turned into an angle about z.
        float angle = Vector3.Angle(Vector3.right, new Vector3(direction.x, direction.y, 0f));
        if (direction.y < 0f)
        {
            angle = -angle;
        }
        Quaternion rotation = Quaternion.Euler(0f, 0f, angle);

        mStart.transform.position = origin;
        mMiddle.transform.position = origin + direction * (length * 0.5f);
        mEnd.transform.position = origin + direction * length;
        mStart.transform.rotation = rotation;
        mMiddle.transform.rotation = rotation;
        mEnd.transform.rotation = rotation;
        mMiddle.transform.localScale = new Vector3(length, 1f, 1f);
    }

    public void SetVisible(bool visible)
    {
        mGO.SetActive(visible);
    }

    public void ReleaseStuff()
    {
        if (mGO != null)
        {
            GameObject.Destroy(mGO);
            mGO = null;
        }
    }
}
