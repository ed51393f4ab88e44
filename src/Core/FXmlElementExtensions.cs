using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

/// <summary>
/// Reading and writing XmlElements. An attribute or child value is read as the type of the default
/// given, and the default comes back when it is missing or does not parse. Numbers are written and
/// read in the invariant culture.
/// </summary>
public static class FXmlElementExtensions
{
    /// <summary>
    /// The attribute's text, or null when the element has no such attribute.
    /// </summary>
    public static string GetAttrib(this XmlElement el, string name)
    {
        XmlAttribute attribute = el.GetAttributeNode(name);
        return (attribute == null) ? null : attribute.Value;
    }

    public static string GetAttrib(this XmlElement el, string name, string defaultValue)
    {
        return GetAttrib(el, name) ?? defaultValue;
    }

    public static int GetAttrib(this XmlElement el, string name, int defaultValue)
    {
        return GetAttrib<int>(el, name, defaultValue);
    }

    public static float GetAttrib(this XmlElement el, string name, float defaultValue)
    {
        return GetAttrib<float>(el, name, defaultValue);
    }

    public static bool GetAttrib(this XmlElement el, string name, bool defaultValue)
    {
        return GetAttrib<bool>(el, name, defaultValue);
    }

    public static T GetAttrib<T>(this XmlElement el, string name, T defaultValue)
    {
        return Convert<T>(GetAttrib(el, name), defaultValue);
    }

    public static void AddAttribute(this XmlElement el, string name, string value)
    {
        el.SetAttribute(name, value);
    }

    public static void AddAttribute(this XmlElement el, string name, int value)
    {
        el.SetAttribute(name, ToText(value));
    }

    public static void AddAttribute(this XmlElement el, string name, bool value)
    {
        el.SetAttribute(name, ToText(value));
    }

    public static XmlElement AddChild(this XmlElement el, string name)
    {
        XmlElement child = el.OwnerDocument.CreateElement(name);
        el.AppendChild(child);
        return child;
    }

    /// <summary>
    /// Adds a child element whose text is value (none when value is null) and whose attributes are
    /// given as name, value, name, value...
    /// </summary>
    public static XmlElement AddChild(this XmlElement el, string name, object value, params object[] attributeNameValuePairs)
    {
        XmlElement child = AddChild(el, name);
        if (value != null)
        {
            child.InnerText = ToText(value);
        }
        for (int i = 0; i + 1 < attributeNameValuePairs.Length; i += 2)
        {
            child.SetAttribute(ToText(attributeNameValuePairs[i]), ToText(attributeNameValuePairs[i + 1]));
        }
        return child;
    }

    /// <summary>
    /// The first child element with the given name, or null.
    /// </summary>
    public static XmlElement GetChild(this XmlElement el, string name)
    {
        foreach (XmlNode node in el.ChildNodes)
        {
            if (node.NodeType == XmlNodeType.Element && node.Name == name)
            {
                return (XmlElement)node;
            }
        }
        return null;
    }

    public static string GetChildValue(this XmlElement el, string name, string defaultValue)
    {
        XmlElement child = GetChild(el, name);
        return (child == null) ? defaultValue : child.InnerText;
    }

    public static float GetChildValue(this XmlElement el, string name, float defaultValue)
    {
        return Convert<float>(GetChildValue(el, name, null), defaultValue);
    }

    public static int GetChildValue(this XmlElement el, string name, int defaultValue)
    {
        return Convert<int>(GetChildValue(el, name, null), defaultValue);
    }

    public static bool GetChildValue(this XmlElement el, string name, bool defaultValue)
    {
        return Convert<bool>(GetChildValue(el, name, null), defaultValue);
    }

    /// <summary>
    /// A date written by AddChild (XML date-time form), read as the given kind.
    /// </summary>
    public static DateTime GetChildValue(this XmlElement el, string name, DateTime defaultValue, DateTimeKind kind)
    {
        string text = GetChildValue(el, name, null);
        if (string.IsNullOrEmpty(text))
        {
            return defaultValue;
        }
        try
        {
            DateTime value = XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            if (kind == DateTimeKind.Local)
            {
                return value.ToLocalTime();
            }
            if (kind == DateTimeKind.Utc)
            {
                return value.ToUniversalTime();
            }
            return DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
        }
        catch (FormatException)
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Reads the child element name as a dictionary: each of its itemName children gives the key in
    /// its Name attribute and the value in its valueName attribute.
    /// </summary>
    public static Dictionary<string, bool> GetChildDictBool(this XmlElement el, string name, string itemName, string valueName, bool defaultValue)
    {
        Dictionary<string, bool> result = new Dictionary<string, bool>();
        XmlElement child = GetChild(el, name);
        if (child == null)
        {
            return result;
        }
        foreach (XmlElement item in Elements(child))
        {
            string key = GetAttrib(item, "Name");
            if (item.Name == itemName && key != null)
            {
                result[key] = GetAttrib(item, valueName, defaultValue);
            }
        }
        return result;
    }

    /// <summary>
    /// The child elements, skipping text and comments.
    /// </summary>
    public static IEnumerable<XmlElement> Elements(this XmlElement el)
    {
        foreach (XmlNode node in el.ChildNodes)
        {
            XmlElement child = node as XmlElement;
            if (child != null)
            {
                yield return child;
            }
        }
    }

    /// <summary>
    /// The whole document of the element as indented XML text.
    /// </summary>
    public static string ConvertDocToString(this XmlElement el)
    {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        settings.Encoding = new UTF8Encoding(false);
        using (MemoryStream stream = new MemoryStream())
        {
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                el.OwnerDocument.Save(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    static string ToText(object value)
    {
        if (value == null)
        {
            return string.Empty;
        }
        if (value is DateTime)
        {
            return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
        }
        IFormattable formattable = value as IFormattable;
        return (formattable != null) ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
    }

    static T Convert<T>(string text, T defaultValue)
    {
        if (text == null)
        {
            return defaultValue;
        }
        object value;
        return TryConvert(text, typeof(T), out value) ? (T)value : defaultValue;
    }

    /// <summary>
    /// Converts text to type: strings, numbers, bools (also 1 and 0), enums by name, dates, and any
    /// type with a static Parse(string).
    /// </summary>
    public static bool TryConvert(string text, Type type, out object value)
    {
        value = null;
        try
        {
            if (type == typeof(string))
            {
                value = text;
            }
            else if (type == typeof(bool))
            {
                string t = text.Trim();
                value = (t == "1") || (t != "0" && bool.Parse(t));
            }
            else if (type.IsEnum)
            {
                value = Enum.Parse(type, text.Trim(), true);
            }
            else if (type == typeof(DateTime))
            {
                value = XmlConvert.ToDateTime(text.Trim(), XmlDateTimeSerializationMode.RoundtripKind);
            }
            else if (type.IsPrimitive || type == typeof(decimal))
            {
                value = System.Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
            }
            else
            {
                MethodInfo parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string) }, null);
                if (parse == null)
                {
                    return false;
                }
                value = parse.Invoke(null, new object[] { text });
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
