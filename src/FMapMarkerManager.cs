/*
 * Loads map markers from an XML resource into a dictionary keyed by marker name, and looks them up
 * by name. CreateFromFile builds a manager and calls the filename overload. That overload parses
 * the asset and hands its root to the element overload, which reads each MapMarker child element.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class FMapMarkerManager {

	// data

	protected string mFilename;

	protected Dictionary<string, FMapMarker> mMapMarkers = new Dictionary<string, FMapMarker>();
    public Dictionary<string, FMapMarker> MapMarkers {
        get { return mMapMarkers; }
    }
	
	// methods

    public static FMapMarkerManager CreateFromFile(string filename) {
        FMapMarkerManager managerObject = new FMapMarkerManager();
        // A load failure is only logged, and the manager is still returned with no markers.
        managerObject.LoadXml(filename);

        return managerObject;
    }

    public bool LoadXml(string filename) {
        mFilename = filename;

        XmlElement root = FUtil.LoadXmlAsset(filename);
        if (root == null) {
            FLog.UnityError("Failed to parse Resources file.");
            return false;
        }

        return LoadXml(root);
    }

    public bool LoadXml(XmlElement root) {

        foreach (XmlNode node in root.ChildNodes) {
            // only element nodes
            if (node.NodeType != XmlNodeType.Element) { continue; }
            XmlElement childElement = node as XmlElement;

            if (childElement.Name == "MapMarker") {
                FMapMarker newMapMarker = new FMapMarker();
                if (!newMapMarker.LoadXML(childElement)) { continue; }
                // The indexer assignment means a later marker with the same name replaces an
                // earlier one.
                mMapMarkers[newMapMarker.Name] = newMapMarker;
            }
        }

		return true;
	}
	
	public FMapMarker GetMapMarker(string name) {
		// An unknown name returns null instead of throwing.
		if (!mMapMarkers.ContainsKey(name)) { return null; }
		return mMapMarkers[name];
	}
}
