/// <summary>
/// A node that is only a rectangle, sized by its dock: a container (a scroll list's content) or a base
/// for widgets that size themselves.
/// </summary>
public class FDimNode : FNode
{
    public FDimNode() : base(string.Empty)
    {
    }

    public FDimNode(string name) : base(name)
    {
    }
}
