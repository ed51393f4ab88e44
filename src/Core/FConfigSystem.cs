// Config text, as read by ProcessString (Resources GameConfig.txt, ServerConfig.txt, UserConfig.txt):
//   one setting a line, Name=Value, e.g.  LogFileOn=true
//   Name is a static property or field of a class added with AddClass (or of its base classes),
//   matched without regard to case. Value is read as the member's type: true/false (or 1/0),
//   numbers with a '.' decimal point, enum names, text as it stands (trimmed).
//   Blank lines and lines starting with '#' or '//' are skipped.
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Sets the static members of the config classes from Name=Value text; a later setting of a name
/// overrides an earlier one.
/// </summary>
public static class FConfigSystem
{
    static List<Type> mClasses = new List<Type>();

    public static void AddClass(Type configClass)
    {
        if (!mClasses.Contains(configClass))
        {
            mClasses.Add(configClass);
        }
    }

    /// <summary>
    /// Applies each Name=Value line (format at the top of this file). Unknown names and values that
    /// do not parse are reported as warnings and skipped.
    /// </summary>
    public static void ProcessString(string configText)
    {
        if (configText == null)
        {
            return;
        }
        foreach (string rawLine in configText.Split('\n'))
        {
            string line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//"))
            {
                continue;
            }
            int equals = line.IndexOf('=');
            if (equals <= 0)
            {
                FLog.UnityWarning("Config line is not Name=Value: " + line);
                continue;
            }
            SetValue(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
        }
    }

    static void SetValue(string name, string text)
    {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.IgnoreCase;
        foreach (Type configClass in mClasses)
        {
            PropertyInfo property = configClass.GetProperty(name, flags);
            if (property != null && property.CanWrite)
            {
                object value;
                if (TryConvert(text, property.PropertyType, out value))
                {
                    property.SetValue(null, value, null);
                }
                else
                {
                    FLog.UnityWarning("Config value for " + name + " is not a " + property.PropertyType.Name + ": " + text);
                }
                return;
            }
            FieldInfo field = configClass.GetField(name, flags);
            if (field != null && !field.IsLiteral && !field.IsInitOnly)
            {
                object value;
                if (TryConvert(text, field.FieldType, out value))
                {
                    field.SetValue(null, value);
                }
                else
                {
                    FLog.UnityWarning("Config value for " + name + " is not a " + field.FieldType.Name + ": " + text);
                }
                return;
            }
        }
        FLog.UnityWarning("Unknown config setting: " + name);
    }

    /// <summary>
    /// As FXmlElementExtensions.TryConvert, and also for types such as Fix64 that convert from a
    /// double or a float by an explicit or implicit operator.
    /// </summary>
    static bool TryConvert(string text, Type type, out object value)
    {
        if (FXmlElementExtensions.TryConvert(text, type, out value))
        {
            return true;
        }
        double number;
        if (!double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
        {
            return false;
        }
        foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
        {
            if ((method.Name == "op_Explicit" || method.Name == "op_Implicit") && method.ReturnType == type)
            {
                Type from = method.GetParameters()[0].ParameterType;
                if (from == typeof(double) || from == typeof(float))
                {
                    value = method.Invoke(null, new object[] { System.Convert.ChangeType(number, from) });
                    return true;
                }
            }
        }
        return false;
    }
}
