using UnityEngine;

/// <summary>
/// Keeps a built tree's trails in proportion to its scale. The engine here has no trail renderers,
/// so a tree has no trails to scale.
/// </summary>
public static class FTrailScalerHelper
{
    public static void AddTrailScalerRecursive(GameObject go)
    {
    }
}
