/// <summary>
/// Config keys of the core library. A game derives its own config class from this one, and
/// FConfigSystem sets the static members of both from config text.
/// </summary>
public class FConfigCore
{
    /// <summary>
    /// Use fonts rendered at run time instead of the sprite fonts of the atlases.
    /// </summary>
    public static bool DynamicFonts { get; set; }

    /// <summary>
    /// With DynamicFonts, keep the sprite fonts loaded as well.
    /// </summary>
    public static bool HybridDynamicFonts { get; set; }
}
