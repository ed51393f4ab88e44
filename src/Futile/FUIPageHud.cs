/// <summary>
/// The part of FUIPage that reaches the game's HUD; it joins the build with FApp.
/// </summary>
public partial class FUIPage
{
    partial void RemoveFromHud()
    {
        if (FApp.HUD != null)
        {
            FApp.HUD.RemovePage(this);
        }
    }
}
