/*
 * Inventory entry that also carries an identifier given by the caller, and that changes how the
 * status is applied. Its UpdateStatus override changes the sprite and the label only for collected
 * items and never detaches anything, then resets the icon tint through the one-flag overload.
 */
using System;
using UnityEngine;

public class FUIInventoryQuestItem : FUIInventoryItem 
{
    public FUIInventoryQuestItem (int index, int dbid, string icon, string labelText, string details, Action<string> onRelease) : 
        base (index, icon, labelText, details, onRelease)
    {
        DBID = dbid;
    }

    public int DBID { get; protected set; }

    /// <summary>
    /// The icon's parent is not touched here, and an uncollected item keeps whatever children it
    /// already had.
    /// </summary>
    public override void UpdateStatus (bool collected, string icon, string labelText, bool selected)
    {
        Collected = collected;
        Selected = selected;

        if (Collected)
        {
            if (Selected)
            {
                mIcon.SetSprite (icon + ".Selected.png");
            }
            else
            {
                mIcon.SetSprite (icon + ".png");
            }

            mLabel.SetParent (this);
            mLabel.Text = labelText;
        }

        // The single bool argument binds to the one-flag overload below, not to this override, so
        // there is no recursion.
        UpdateStatus (collected);
    }

    public void UpdateStatus (bool collected)
    {
        Collected = collected;
        // Resets the icon tint to white whether or not the item is collected.
        mIcon.Color = Color.white;
    }
}
