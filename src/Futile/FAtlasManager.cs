using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Knows the atlas elements and the fonts, by name. Data files, read with Resources.Load as TextAssets:
/// - an atlas, e.g. Atlases/UIAtlas.txt: one element a line, "name width height" (sizes in points);
///   the name may hold spaces, the last two fields are the size.
/// - the fonts, Fonts/Fonts.txt: one font style a line, "style advance lineHeight", where advance
///   (the width of a character) and lineHeight are multiples of the point size.
/// Blank lines and lines starting with '#' are skipped. Element names are global across the atlases.
/// </summary>
public class FAtlasManager
{
    public const string cFontsPath = "Fonts/Fonts";

    protected Dictionary<string, FAtlasElement> mElements = new Dictionary<string, FAtlasElement>();
    protected Dictionary<string, FFont> mFonts = new Dictionary<string, FFont>();

    public IEnumerable<FFont> Fonts
    {
        get { return mFonts.Values; }
    }

    public void LoadAtlas(string atlasPath)
    {
        foreach (string[] fields in ReadLines(atlasPath, 3))
        {
            string name = string.Join(" ", fields, 0, fields.Length - 2);
            mElements[name] = new FAtlasElement(name, new Vector2(ParseFloat(fields[fields.Length - 2]), ParseFloat(fields[fields.Length - 1])));
        }
    }

    /// <summary>
    /// Adds a loose image as an element named by its path, as large as its texture.
    /// </summary>
    public void LoadImage(string imagePath)
    {
        Texture2D texture = Resources.Load<Texture2D>(imagePath);
        if (texture == null)
        {
            Debug.LogError("FAtlasManager: no image " + imagePath);
            return;
        }
        mElements[imagePath] = new FAtlasElement(imagePath, new Vector2(texture.width, texture.height));
    }

    public void LoadFonts()
    {
        foreach (string[] fields in ReadLines(cFontsPath, 3))
        {
            mFonts[fields[0]] = new FFont(fields[0], ParseFloat(fields[1]), ParseFloat(fields[2]));
        }
    }

    /// <summary>
    /// The font of the style; one font serves every size, as text is measured in multiples of the point size.
    /// </summary>
    public FFont GetFontWithStyleAndSize(string style, int size)
    {
        FFont font;
        if (style == null || !mFonts.TryGetValue(style, out font))
        {
            return null;
        }
        return font;
    }

    public FAtlasElement GetElementWithName(string elementName)
    {
        FAtlasElement element;
        if (elementName == null || !mElements.TryGetValue(elementName, out element))
        {
            return null;
        }
        return element;
    }

    protected static IEnumerable<string[]> ReadLines(string path, int minFields)
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        if (asset == null)
        {
            Debug.LogError("FAtlasManager: no data file " + path);
            yield break;
        }
        foreach (string line in asset.text.Split('\n'))
        {
            string trimmed = line.Trim();
            string[] fields = trimmed.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (trimmed.StartsWith("#") || fields.Length < minFields)
            {
                continue;
            }
            yield return fields;
        }
    }

    protected static float ParseFloat(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
