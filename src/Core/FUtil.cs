using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// Engine-side helpers: the data folder, loading from Resources, colour parsing and camera view
/// math.
/// </summary>
public static class FUtil
{
    /// <summary>
    /// The folder where the game writes its files (saves, logs, user config).
    /// </summary>
    public static string PersistentDataPath
    {
        get { return Application.persistentDataPath; }
    }

    /// <summary>
    /// The mouse position in screen pixels.
    /// </summary>
    public static Vector2 mousePosition
    {
        get { return Input.mousePosition; }
    }

    /// <summary>
    /// The vector with every component at the lowest float; stands for "no value".
    /// </summary>
    public static Vector3 Vec3Min
    {
        get { return new Vector3(float.MinValue, float.MinValue, float.MinValue); }
    }

    /// <summary>
    /// Parses "RRGGBB" or "RRGGBBAA", with or without a leading '#'. Text that does not parse gives
    /// white.
    /// </summary>
    public static Color ColorFromHex(string hex)
    {
        if (hex == null)
        {
            return Color.white;
        }
        hex = hex.Trim().TrimStart('#');
        uint value;
        if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
        {
            return Color.white;
        }
        if (hex.Length == 6)
        {
            value = (value << 8) | 0xFF;
        }
        return new Color(((value >> 24) & 0xFF) / 255.0f, ((value >> 16) & 0xFF) / 255.0f, ((value >> 8) & 0xFF) / 255.0f, (value & 0xFF) / 255.0f);
    }

    /// <summary>
    /// True when each component of a and b differs by less than FMath.Epsilon.
    /// </summary>
    public static bool EpsilonEqual(Vector3 a, Vector3 b)
    {
        return Mathf.Abs(a.x - b.x) < FMath.Epsilon && Mathf.Abs(a.y - b.y) < FMath.Epsilon && Mathf.Abs(a.z - b.z) < FMath.Epsilon;
    }

    public static T GetOrCreateComponent<T>(GameObject go) where T : Component
    {
        return go.GetOrCreateComponent<T>();
    }

    /// <summary>
    /// The prefab at path under Resources, or null.
    /// </summary>
    public static GameObject LoadPrefab(string path)
    {
        return Resources.Load<GameObject>(path);
    }

    /// <summary>
    /// A new instance of the prefab at path, placed at position; null when there is no such
    /// prefab.
    /// </summary>
    public static GameObject ClonePrefab(string path, Vector3 position)
    {
        GameObject prefab = LoadPrefab(path);
        if (prefab == null)
        {
            FLog.UnityError("Prefab not found: " + path);
            return null;
        }
        return prefab.Clone(position);
    }

    /// <summary>
    /// The text of the TextAsset at path under Resources, or null when there is none.
    /// </summary>
    public static string LoadTextAsset(string path)
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        return (asset == null) ? null : asset.text;
    }

    /// <summary>
    /// The root element of the XML TextAsset at path under Resources, or null when it is missing or
    /// does not parse.
    /// </summary>
    public static XmlElement LoadXmlAsset(string path)
    {
        string text = LoadTextAsset(path);
        if (text == null)
        {
            return null;
        }
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        try
        {
            doc.LoadXml(text);
        }
        catch (XmlException e)
        {
            FLog.UnityError("Could not parse " + path + ": " + e.Message);
            return null;
        }
        return doc.DocumentElement;
    }

    /// <summary>
    /// Moves position inside the camera's view, margin world units from its edges; z is kept.
    /// </summary>
    public static Vector3 ClampToViewRect(Camera camera, Vector3 position, Vector2 margin)
    {
        Vector3 viewMin = camera.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, position.z));
        Vector3 viewMax = camera.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, position.z));
        position.x = Mathf.Clamp(position.x, viewMin.x + margin.x, viewMax.x - margin.x);
        position.y = Mathf.Clamp(position.y, viewMin.y + margin.y, viewMax.y - margin.y);
        return position;
    }

    /// <summary>
    /// The viewport point of position with the view's centre at 0 and its edges at -1 and 1.
    /// </summary>
    public static Vector3 WorldToCenteredViewportPoint(Camera camera, Vector3 position)
    {
        Vector3 viewport = camera.WorldToViewportPoint(position);
        return new Vector3(viewport.x * 2.0f - 1.0f, viewport.y * 2.0f - 1.0f, viewport.z);
    }

    /// <summary>
    /// Casts a ray and reports the nearest hit on a collider that is not a trigger.
    /// </summary>
    public static bool RaycastWithoutTriggers(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
    {
        RaycastHit[] hits = Physics.RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        bool found = false;
        hit = new RaycastHit();
        foreach (RaycastHit candidate in hits)
        {
            if (candidate.collider.isTrigger)
            {
                continue;
            }
            if (!found || candidate.distance < hit.distance)
            {
                hit = candidate;
                found = true;
            }
        }
        return found;
    }
}
