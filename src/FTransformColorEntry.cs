using UnityEngine;

/// <summary>
/// A shader colour queued while a game-object tree is built: index 1, 2 or 3 picks _Xform1, _Xform2
/// or _Xform3. A null root means the whole tree.
/// </summary>
public class FTransformColorEntry
{
    public FTransformColorEntry(int xformIndex, Color color, GameObject root)
    {
        TransformIndex = xformIndex;
        TransformColor = color;
        Root = root;
    }

    public GameObject Root { get; protected set; }
    public Color TransformColor { get; protected set; }
    public int TransformIndex { get; protected set; }
}
