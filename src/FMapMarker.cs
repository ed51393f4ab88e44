/*
 * Holds one map marker's name, icon, map and position, plus a flag for flashing the map button,
 * all read from an XML element's attributes. Each GetAttrib call is passed the property's current
 * value as its fallback.
 */
using UnityEngine;
using System.Xml;

public class FMapMarker {

    // properties

    public string Name { get; protected set; }

    public string Icon { get; protected set; }

	public string Map { get; protected set; }

    public bool FlashMapButton { get; protected set; }

    public FPoint2 Position { get; protected set; }

    // methods

    public FMapMarker() {
        Name = string.Empty;
        Icon = string.Empty;
        Map = string.Empty;
        // Position starts as FPoint2.invalid, and LoadXML passes that value as the fallback for
        // the Position attribute.
        Position = FPoint2.invalid;
        FlashMapButton = true;
    }

    public bool LoadXML(XmlElement root) {
        Name = root.GetAttrib("Name", Name);
        Icon = root.GetAttrib("Icon", Icon);
        Map = root.GetAttrib("Map", Map);

        Position = root.GetAttrib("Position", Position);
        FlashMapButton = root.GetAttrib("FlashMapButton", FlashMapButton);

        // Always reports success, so the manager's failure check never skips a marker.
        return true;
    }
}
