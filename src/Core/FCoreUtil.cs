using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

/// <summary>
/// General helpers of the core library: strings, hashing, arrays, collections, files and XML
/// documents. The log handlers let the core report through whatever logger the game sets up.
/// </summary>
public static class FCoreUtil
{
    public static Action<string> LogHandler { get; set; }
    public static Action<string> LogWarningHandler { get; set; }
    public static Action<string> LogErrorHandler { get; set; }
    public static Action<string> LogFileHandler { get; set; }
    public static Action<string> LogFileWarningHandler { get; set; }
    public static Action<string> LogFileErrorHandler { get; set; }

    /// <summary>
    /// True when the string is neither null nor empty.
    /// </summary>
    public static bool Valid(this string s)
    {
        return !string.IsNullOrEmpty(s);
    }

    /// <summary>
    /// ToString that gives an empty string for null.
    /// </summary>
    public static string SafeToString(object o)
    {
        return (o == null) ? string.Empty : o.ToString();
    }

    /// <summary>
    /// The string without the prefix when it starts with it, else the string unchanged.
    /// </summary>
    public static string TrimPrefix(string s, string prefix)
    {
        if (s != null && prefix != null && s.StartsWith(prefix, StringComparison.Ordinal))
        {
            return s.Substring(prefix.Length);
        }
        return s;
    }

    /// <summary>
    /// Removes emoji: characters outside the basic plane (surrogate pairs), the symbol and dingbat
    /// blocks, variation selectors and zero-width joiners.
    /// </summary>
    public static string StripEmoji(string s)
    {
        if (s == null)
        {
            return null;
        }
        StringBuilder result = new StringBuilder(s.Length);
        foreach (char c in s)
        {
            bool emoji = char.IsSurrogate(c) || (c >= '\u2600' && c <= '\u27BF') || (c >= '\uFE00' && c <= '\uFE0F') || c == '\u200D';
            if (!emoji)
            {
                result.Append(c);
            }
        }
        return result.ToString();
    }

    public static void Swap<T>(ref T a, ref T b)
    {
        T temp = a;
        a = b;
        b = temp;
    }

    /// <summary>
    /// A new array holding the elements of a followed by those of b.
    /// </summary>
    public static T[] Concat<T>(T[] a, T[] b)
    {
        T[] result = new T[a.Length + b.Length];
        a.CopyTo(result, 0);
        b.CopyTo(result, a.Length);
        return result;
    }

    public static byte[] SHA1Hash(byte[] data)
    {
        using (SHA1 sha = SHA1.Create())
        {
            return sha.ComputeHash(data);
        }
    }

    /// <summary>
    /// SHA-1 of the string's UTF-8 bytes, as 40 lower-case hex digits.
    /// </summary>
    public static string SHA1HashToString(string s)
    {
        byte[] hash = SHA1Hash(Encoding.UTF8.GetBytes(s ?? string.Empty));
        StringBuilder result = new StringBuilder(hash.Length * 2);
        foreach (byte b in hash)
        {
            result.Append(b.ToString("x2"));
        }
        return result.ToString();
    }

    public static Guid GenerateRandomGuid()
    {
        return Guid.NewGuid();
    }

    /// <summary>
    /// A delegate of type T bound to the named method of target, or null when there is no such
    /// method and throwOnFail is false.
    /// </summary>
    public static T GetDelegate<T>(object target, string methodName, bool throwOnFail) where T : class
    {
        return Delegate.CreateDelegate(typeof(T), target, methodName, false, throwOnFail) as T;
    }

    /// <summary>
    /// The files in path that match searchPattern, newest first; null when path does not exist.
    /// </summary>
    public static FileInfo[] GetFilesSortedByDateDescending(string path, string searchPattern)
    {
        DirectoryInfo dir = new DirectoryInfo(path);
        if (!dir.Exists)
        {
            return null;
        }
        return dir.GetFiles(searchPattern).OrderByDescending(f => f.LastWriteTimeUtc).ToArray();
    }

    /// <summary>
    /// Creates a new XML document and returns its root element.
    /// </summary>
    public static XmlElement CreateXmlDoc(string rootName)
    {
        XmlDocument doc = new XmlDocument();
        doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
        XmlElement root = doc.CreateElement(rootName);
        doc.AppendChild(root);
        return root;
    }

    public static XmlElement CreateXmlDoc(string rootName, string versionAttribute, string version)
    {
        XmlElement root = CreateXmlDoc(rootName);
        root.SetAttribute(versionAttribute, version);
        return root;
    }

    public static XmlElement CreateXmlDoc(string rootName, string versionAttribute, int version)
    {
        return CreateXmlDoc(rootName, versionAttribute, version.ToString());
    }

    /// <summary>
    /// The value stored under key, or the type's default when there is none.
    /// </summary>
    public static TValue Get<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key)
    {
        TValue value;
        dict.TryGetValue(key, out value);
        return value;
    }

    /// <summary>
    /// The last element, or the type's default when the list is empty.
    /// </summary>
    public static T GetLastObject<T>(this List<T> list)
    {
        return (list.Count > 0) ? list[list.Count - 1] : default(T);
    }

    /// <summary>
    /// The first element, or the type's default when the sequence is empty.
    /// </summary>
    public static T First<T>(IEnumerable<T> sequence)
    {
        foreach (T item in sequence)
        {
            return item;
        }
        return default(T);
    }

    /// <summary>
    /// Shuffles the whole list in place with the given random source (Fisher-Yates).
    /// </summary>
    public static void Shuffle<T>(this List<T> list, FRandom random)
    {
        for (int i = list.Count - 1; i > 0; --i)
        {
            int j = random.RangeInt(0, i);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    /// <summary>
    /// Shuffles the elements from startIndex up to, not including, endIndex with the shared random
    /// source. A negative endIndex counts from the end: -1 leaves the last element in place.
    /// </summary>
    public static void Shuffle<T>(this List<T> list, int startIndex, int endIndex)
    {
        if (endIndex < 0)
        {
            endIndex += list.Count;
        }
        for (int i = endIndex - 1; i > startIndex; --i)
        {
            int j = FRandom.Generic.RangeInt(startIndex, i);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}
