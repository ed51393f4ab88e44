using System;

/// <summary>
/// Enum helpers.
/// </summary>
public static class FEnum
{
    /// <summary>
    /// Parses an enum value by name, ignoring case.
    /// </summary>
    public static bool TryParse<T>(string s, out T value) where T : struct
    {
        return Enum.TryParse<T>(s, true, out value);
    }
}
