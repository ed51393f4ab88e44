/*
 * Builds a game-mode button that shows a title, a row of unlocked character icons and a wrapped
 * info label, and refills them from a save slot. The constructor creates the children.
 * SelfResizeExtents places the title and the icon row. SetSaveSlotInfo rebuilds the icon row and
 * places and fills the info label, using a shorter label when a save exists so the icon row has
 * room.
 */
using UnityEngine;

public class FGameModeNode : FUIButton
{
    protected FNodeStack mCharactersUnlocked = null;
    protected FLabel mOtherInfoLabel = null;

    public FGameModeNode (string name, string titleText) : base (name)
    {
        SetText (titleText, "DefaultStyle", 64f);
        mCharactersUnlocked = new FNodeStack (Name + ".CharactersUnlocked", FNodeStack.Modes.Horizontal, 4f);
        mCharactersUnlocked.SetParent (this);
        mOtherInfoLabel = new FLabel (Name + ".OtherInfo", "DefaultStyle", string.Empty, 24f);
        mOtherInfoLabel.Justify (FNode.Sides.Center, FNode.Sides.Top);
        mOtherInfoLabel.SetParent (this);
        mOtherInfoLabel.Wrap = true;
    }

    public override void SelfResizeExtents ()
    {
        base.SelfResizeExtents ();

        // Keeps a 16 px margin on each side, so a 500 px wide node gives 468 px rows.
        float width = Extents.width - 32f;

        mLabel.DockInside (this, InnerDock.Top, width, 64f, 0f, -16f);
        mCharactersUnlocked.DockOutside (mLabel, OuterDock.Bottom, width, 96f, 0f, 0f);
    }

    public void SetSaveSlotInfo (FPlayerState currentSave, FPlayerStats.SaveTypes type)
    {
        // The row is cleared first so repeated calls do not stack duplicate icons.
        mCharactersUnlocked.ClearStack (true);

        // With no save for this mode, only a localized description of the mode is shown and the
        // icon row stays empty.
        if (currentSave == null)
        {
            mOtherInfoLabel.Text = FLoc.GetString (type == FPlayerStats.SaveTypes.NORMAL ? "SelectGameMode.Normal.Details" : "SelectGameMode.Classic.Details");
            // The height subtracts the 64 px title and 32 px of margins; a 256 px tall node leaves
            // 160 px.
            mOtherInfoLabel.DockInside (this, InnerDock.Bottom, Extents.width - 32f, Extents.height - 64f - 32f, 0f, 16f);
            return;
        }

        // This also subtracts the 96 px icon row, so a 256 px tall node leaves 64 px for the two
        // info lines.
        mOtherInfoLabel.DockInside (this, InnerDock.Bottom, Extents.width - 32f, Extents.height - 96f - 64f - 32f, 0f, 16f);

        string otherInfo = string.Empty;

        FProtoUnit[] units = FApp.ProtoUnitManager.GetProtoUnitsWithTag ("PlayerCharacter");

        foreach (FProtoUnit unit in units)
        {
            // Only characters whose unlock requirements pass get a 64 by 64 icon in the row.
            if (unit.CheckUnlockRequirements ())
            {
                mCharactersUnlocked.StackChild (new FSprite (Name + ".CharSprite." + unit.Name, unit.Name + "_Icon_Full.png"), new Vector2 (64, 64));
            }
        }

        // Produces two lines: the formatted total play time, then the percent-complete string.
        otherInfo = FLoc.Format ("TimeSpentFormatSingleLine", FLoc.GetFormattedTime (currentSave.TotalGameTime)) + "\n" + currentSave.GetPercentCompleteString (true);

        mOtherInfoLabel.Text = otherInfo;
    }
}
