using UnityEngine;

/// <summary>
/// What a game-object tree is built for: the colours and facing its recipe may ask for.
/// </summary>
public interface FGOTreeItemInterface
{
    Color PlayerColor { get; }
    Color PlayerColorB { get; }
    Relationship Relationship { get; }
    bool IsLeftFacing { get; }
}
