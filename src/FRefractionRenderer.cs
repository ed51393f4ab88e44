using System.Collections.Generic;

/// <summary>
/// Keeps the objects that the refraction pass draws: every enabled FRefractHelper registers itself
/// here and leaves when it is disabled.
/// </summary>
public static class FRefractionRenderer
{
    private static List<FRefractHelper> mHelpers = new List<FRefractHelper>();

    /// <summary>
    /// A helper already registered is not added twice.
    /// </summary>
    public static void AddHelper(FRefractHelper helper)
    {
        if (helper != null && !mHelpers.Contains(helper))
        {
            mHelpers.Add(helper);
        }
    }

    public static void RemoveHelper(FRefractHelper helper)
    {
        mHelpers.Remove(helper);
    }
}
