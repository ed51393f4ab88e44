using System.Globalization;

/// <summary>
/// Number parsing in the invariant culture, with defaults for text that does not parse.
/// </summary>
public static class FParse
{
    public static int ParseInt(string s, int defaultValue)
    {
        int value;
        return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static long ParseLong(string s, long defaultValue)
    {
        long value;
        return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    /// <summary>
    /// Sets value and returns true when s parses; otherwise leaves value as it was.
    /// </summary>
    public static bool TryParseInt(string s, ref int value)
    {
        int parsed;
        if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
        {
            value = parsed;
            return true;
        }
        return false;
    }

    public static bool TryParseFloat(string s, out float value)
    {
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }
}
