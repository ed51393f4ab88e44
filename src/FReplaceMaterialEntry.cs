using UnityEngine;

/// <summary>
/// A material swap queued while a game-object tree is built and applied once the tree exists. The
/// materials are loaded from Resources by path plus name; a null root means the whole tree.
/// </summary>
public class FReplaceMaterialEntry
{
    public FReplaceMaterialEntry(GameObject root, string oldMaterialName, string newMaterialName, string materialPath)
    {
        Root = root;
        OldMaterial = Resources.Load<Material>(materialPath + oldMaterialName);
        NewMaterial = Resources.Load<Material>(materialPath + newMaterialName);
    }

    public GameObject Root { get; protected set; }
    public Material OldMaterial { get; protected set; }
    public Material NewMaterial { get; protected set; }
}
