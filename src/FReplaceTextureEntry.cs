using UnityEngine;

/// <summary>
/// A texture swap queued while a game-object tree is built and applied once the tree exists. The
/// textures are loaded from Resources by path plus name; a null root means the whole tree.
/// </summary>
public class FReplaceTextureEntry
{
    public FReplaceTextureEntry(GameObject root, string oldTextureName, string newTextureName, string texturePath)
    {
        Root = root;
        OldTexture = Resources.Load<Texture>(texturePath + oldTextureName);
        NewTexture = Resources.Load<Texture>(texturePath + newTextureName);
    }

    public GameObject Root { get; protected set; }
    public Texture OldTexture { get; protected set; }
    public Texture NewTexture { get; protected set; }
}
