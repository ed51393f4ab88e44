using UnityEngine;

/// <summary>
/// A built game-object tree: the root (a holder when mirrored), the mirrored clone under it, the
/// prefab it came from, and the anchor, size and animation the recipe set.
/// </summary>
public class FGOTreeInstance
{
    public GameObject Base { get; set; }
    public GameObject BasePrefab { get; set; }
    /// <summary>
    /// The clone itself; the same object as Base unless the tree was mirrored.
    /// </summary>
    public GameObject NonHolderBase { get; set; }
    /// <summary>
    /// Offset that moves the recipe's anchor point to the origin.
    /// </summary>
    public Vector3 AnchorOffset { get; set; }
    public Vector3 CanonicalSize { get; set; }
    public FAnimDef AnimDef { get; set; }
}
