using UnityEngine;

/// <summary>
/// A font style with its metrics, in multiples of the point size: the advance of a character and
/// the height of a line. Text is measured from these; nothing is drawn.
/// </summary>
public class FFont
{
    public Font mUnityFont;

    public FFont(string name, float advance, float lineHeight)
    {
        Name = name;
        Advance = advance;
        LineHeight = lineHeight;
    }

    public static bool SpriteFontsDisabled { get; set; }

    /// <summary>
    /// Counts dialogs that use dynamic fonts.
    /// </summary>
    public static int DF_GlobalCounter { get; set; }

    public string Name { get; protected set; }

    public float Advance { get; protected set; }

    public float LineHeight { get; protected set; }

    /// <summary>
    /// Gives each loaded font its Unity font (Resources Fonts/&lt;style&gt;).
    /// </summary>
    public static void LoadAllDynamicFonts()
    {
        foreach (FFont font in Futile.AtlasManager.Fonts)
        {
            font.mUnityFont = Resources.Load<Font>("Fonts/" + font.Name);
        }
    }
}
