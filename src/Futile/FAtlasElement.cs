using UnityEngine;

/// <summary>
/// One image of an atlas: its name and its size in points (the art itself is blank).
/// </summary>
public class FAtlasElement
{
    public FAtlasElement(string name, Vector2 size)
    {
        Name = name;
        Size = size;
    }

    public string Name { get; protected set; }

    public Vector2 Size { get; protected set; }
}
