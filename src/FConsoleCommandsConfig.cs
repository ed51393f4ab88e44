using System;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Console commands that read and set the FConfig keys, the same keys the config files set:
/// `Config Name` prints a key and `SetConfig Name Value` sets it. Names ignore case, and values are
/// read as the console reads arguments. A key is set through its property, so keys that push their
/// value on (Music, ConsoleAlpha...) do so.
/// </summary>
public static class FConsoleCommandsConfig
{
    private const BindingFlags cKeyFlags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase | BindingFlags.FlattenHierarchy;

    [ConsoleCommand("Config")]
    public static void Config(string name)
    {
        MemberInfo key = FindKey(name);
        if (key != null)
        {
            OutputValue(key);
        }
    }

    [ConsoleCommand("SetConfig")]
    public static void SetConfig(string name, string value)
    {
        MemberInfo key = FindKey(name);
        if (key == null)
        {
            return;
        }

        PropertyInfo property = key as PropertyInfo;
        Type keyType = (property != null) ? property.PropertyType : ((FieldInfo)key).FieldType;
        object converted;
        if (!FXmlElementExtensions.TryConvert(value, keyType, out converted))
        {
            FConsole.Error("Config key " + key.Name + " takes a " + keyType.Name + "; '" + value + "' is not one.");
            return;
        }

        if (property != null)
        {
            property.SetValue(null, converted, null);
        }
        else
        {
            ((FieldInfo)key).SetValue(null, converted);
        }
        OutputValue(key);
    }

    /// <summary>
    /// A key is a public static field, or a public static property with a public setter, of
    /// FConfig or its base. An unknown name is reported as an error and gives null.
    /// </summary>
    private static MemberInfo FindKey(string name)
    {
        if (FCoreUtil.Valid(name))
        {
            PropertyInfo property = typeof(FConfig).GetProperty(name, cKeyFlags);
            if (property != null && property.GetSetMethod() != null)
            {
                return property;
            }
            FieldInfo field = typeof(FConfig).GetField(name, cKeyFlags);
            if (field != null && !field.IsLiteral && !field.IsInitOnly)
            {
                return field;
            }
        }
        FConsole.Error("No config key named '" + name + "'.");
        return null;
    }

    private static void OutputValue(MemberInfo key)
    {
        PropertyInfo property = key as PropertyInfo;
        object value = (property != null) ? property.GetValue(null, null) : ((FieldInfo)key).GetValue(null);
        IFormattable formattable = value as IFormattable;
        string text = (value == null) ? "null" : (formattable != null) ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        FConsole.Output(key.Name + " = " + text);
    }
}
