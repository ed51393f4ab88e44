/// <summary>
/// One named game-object tree recipe: the method FGOTreeManager.Build runs against its per-build
/// statics to make the tree.
/// </summary>
public class FGOTreeBuilder
{
    /// <summary>
    /// A recipe; the item is what the tree is built for, or null.
    /// </summary>
    public delegate void BuildMethodDelegate(FGOTreeItemInterface item);

    public BuildMethodDelegate BuildMethod;

    public FGOTreeBuilder(BuildMethodDelegate buildMethod)
    {
        BuildMethod = buildMethod;
    }
}
