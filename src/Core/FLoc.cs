// String tables: Resources/Strings/<language>.xml, one a language, <language> being a culture name
// such as "en", "fr" or "pt-BR":
//   <Strings>
//     <String Key="OkButton">OK</String>
//     <String Key="Chapter.1.Title">Welcome, <CurrentCharacter/></String>
//     <String Key="Image.watchOn">WatchOn_en.png</String>
//   </Strings>
// An element inside a string is replaced by what SpecialXMLNodeFunc returns for it, or kept as
// written when that gives null (so label markup such as <image name='x.png'/> passes through).
// "Image.<id>" keys name localised images. Strings missing from the chosen language are taken from
// Strings/en.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

/// <summary>
/// Localisation: strings by key from the table of the chosen language.
/// </summary>
public static class FLoc
{
    public const string cDefaultLanguage = "en";

    static Dictionary<string, XmlElement> mStrings;
    static string mLocale = string.Empty;
    static string mDesiredLanguage = cDefaultLanguage;
    static string mUILanguage = cDefaultLanguage;
    static CultureInfo mUICulture = CultureInfo.InvariantCulture;

    /// <summary>
    /// Turns an element found inside a string into text; null keeps the element as written.
    /// </summary>
    public static Func<XmlNode, string> SpecialXMLNodeFunc { get; set; }

    /// <summary>
    /// The system's locale, such as "en-US".
    /// </summary>
    public static string SystemLocale
    {
        get { return CultureInfo.CurrentCulture.Name; }
    }

    /// <summary>
    /// The system's language, such as "en"; "en" when the system names none.
    /// </summary>
    public static string SystemLanguage
    {
        get
        {
            string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return (language == "iv") ? cDefaultLanguage : language;
        }
    }

    /// <summary>
    /// The language asked for in SetLocaleAndLanguage.
    /// </summary>
    public static string DesiredLanguage
    {
        get { return mDesiredLanguage; }
    }

    /// <summary>
    /// The language whose table is in use: the desired one when it has a table, else "en".
    /// </summary>
    public static string UILanguage
    {
        get { return mUILanguage; }
    }

    /// <summary>
    /// The two-letter form of UILanguage.
    /// </summary>
    public static string UILanguageShort
    {
        get { return mUILanguage.Split('-')[0]; }
    }

    /// <summary>
    /// The culture used to format numbers and dates in strings: the locale's, else the UI
    /// language's.
    /// </summary>
    public static CultureInfo UICulture
    {
        get { return mUICulture; }
    }

    /// <summary>
    /// Chooses the locale and language and loads the language's string table.
    /// </summary>
    public static void SetLocaleAndLanguage(string locale, string language)
    {
        mLocale = locale ?? string.Empty;
        mDesiredLanguage = language.Valid() ? language : cDefaultLanguage;
        mStrings = new Dictionary<string, XmlElement>();

        mUILanguage = cDefaultLanguage;
        if (mDesiredLanguage != cDefaultLanguage && LoadTable(mDesiredLanguage))
        {
            mUILanguage = mDesiredLanguage;
        }
        LoadTable(cDefaultLanguage);

        mUICulture = GetCulture(mLocale) ?? GetCulture(mUILanguage) ?? CultureInfo.InvariantCulture;
    }

    /// <summary>
    /// The string of that key, or the key itself when there is none.
    /// </summary>
    public static string GetString(string id)
    {
        return GetString(id, false);
    }

    /// <summary>
    /// The string of that key. When there is none: null with returnNullIfMissing, else the key.
    /// </summary>
    public static string GetString(string id, bool returnNullIfMissing)
    {
        if (mStrings == null)
        {
            SetLocaleAndLanguage(SystemLocale, SystemLanguage);
        }
        XmlElement element;
        if (id == null || !mStrings.TryGetValue(id, out element))
        {
            return returnNullIfMissing ? null : id;
        }
        StringBuilder text = new StringBuilder();
        foreach (XmlNode node in element.ChildNodes)
        {
            if (node.NodeType == XmlNodeType.Element)
            {
                string special = (SpecialXMLNodeFunc != null) ? SpecialXMLNodeFunc(node) : null;
                text.Append(special ?? node.OuterXml);
            }
            else if (node.NodeType != XmlNodeType.Comment)
            {
                text.Append(node.Value);
            }
        }
        return text.ToString();
    }

    /// <summary>
    /// The string of that key with {0}, {1}... filled from args in the UI culture.
    /// </summary>
    public static string Format(string id, params object[] args)
    {
        return string.Format(UICulture, GetString(id), args);
    }

    /// <summary>
    /// A duration as hours:minutes:seconds, such as "1:05:09".
    /// </summary>
    public static string GetFormattedTime(double seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(Math.Max(0.0, seconds));
        return string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    /// <summary>
    /// The image element named by the key "Image.id", or "id.png" when the table has none.
    /// </summary>
    public static string GetImageName(string id)
    {
        return GetString("Image." + id, true) ?? (id + ".png");
    }

    static bool LoadTable(string language)
    {
        XmlElement root = FUtil.LoadXmlAsset("Strings/" + language);
        if (root == null)
        {
            return false;
        }
        foreach (XmlElement element in root.Elements())
        {
            string key = element.GetAttrib("Key");
            if (key != null && !mStrings.ContainsKey(key))
            {
                mStrings[key] = element;
            }
        }
        return true;
    }

    static CultureInfo GetCulture(string name)
    {
        if (!name.Valid())
        {
            return null;
        }
        try
        {
            return CultureInfo.GetCultureInfo(name.Replace('_', '-'));
        }
        catch (CultureNotFoundException)
        {
            return null;
        }
    }
}
