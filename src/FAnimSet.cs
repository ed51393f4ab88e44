using System.Collections.Generic;

/// <summary>
/// The entries of one animation type in a definition: one a facing, or variants to pick from.
/// </summary>
public class FAnimSet
{
    protected List<FAnimEntry> mEntries = new List<FAnimEntry>();

    public List<FAnimEntry> Entries
    {
        get { return mEntries; }
    }

    public void AddEntry(FAnimEntry entry)
    {
        mEntries.Add(entry);
    }

    /// <summary>
    /// The entry authored for facing; else the one authored for no facing; else the first.
    /// </summary>
    public FAnimEntry GetAnimEntryByFacing(FAnimEntry.AnimFacing facing)
    {
        FAnimEntry anyFacing = null;
        for (int i = 0; i < mEntries.Count; i++)
        {
            if (mEntries[i].Facing == facing)
            {
                return mEntries[i];
            }
            if (anyFacing == null && mEntries[i].Facing == FAnimEntry.AnimFacing.None)
            {
                anyFacing = mEntries[i];
            }
        }

        if (anyFacing != null)
        {
            return anyFacing;
        }
        return mEntries.Count > 0 ? mEntries[0] : null;
    }
}
