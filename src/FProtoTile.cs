/*
 * Describes one tile prototype: its type name, whether it can be passed, whether it is a hole, and
 * the name of its image sheet. Load derives the sheet name from an image path and then applies the
 * tile's properties. GetSpritePath turns the stored name into a full PNG path and returns null
 * until Load has succeeded.
 */
using System;
using TiledSharp;
using UnityEngine;
using BXP;

public class FProtoTile
{
	// ===============================================
	//
	// Protected - Variables
	//
	// ===============================================

	protected string mImagePath;

	// ===============================================
	//
	// Public - Constructor
	//
	// ===============================================

	public FProtoTile() 
	{
		TileType = "Tile";
		Passable = false;
		Hole = false;

		mImagePath = null;
	}

	// ===============================================
	//
	// Public - Variables
	//
	// ===============================================
	
	public string TileType { get; protected set; }

	public bool Passable { get; protected set; }

	public bool Hole { get; protected set; }
	
	// ===============================================
	//
	// Public Methods
	//
	// ===============================================
	
	public bool Load( string imagePath, TmxTileProperties properties )
	{
		if (imagePath.Valid() == false)
		{
			return false;
		}

		// - Read in Image information.
		string tilePrefix = "Tiles/";
		// The name starts just after "Tiles/", so "Maps/Tiles/grass.png" gives index 5 + 6 = 11
		// and the substring "grass.png".
		int folderIndex = imagePath.IndexOf(tilePrefix) + tilePrefix.Length;
		string sheetName = imagePath.Substring(folderIndex);
		// Everything after the first dot is dropped, so "grass.png" becomes "grass" and "a.b.png"
		// becomes "a".
		sheetName = sheetName.Split( '.' )[0];

		if ( string.IsNullOrEmpty( sheetName) )
		{
			return false;
		}

		mImagePath = sheetName;

		// The result is ignored, so null properties keep the constructor defaults and Load still
		// returns true.
		LoadProperties(properties);
		
		return true;
	}

	public bool LoadProperties( TmxTileProperties properties )
	{
		if (properties == null)
		{
			return false;
		}

		Passable = properties.Passable;
		Hole = properties.Hole;

		// TileType stays "Tile" unless the properties carry a valid type name.
		if (properties.TileType.Valid())
		{
			TileType = properties.TileType;
		}

		return true;
	}

	public string GetSpritePath()
	{
		if (mImagePath.Valid() == false )
		{
			return null;
		}

		// For the sheet "grass" this yields the data path followed by "/Art/Tiles/grass.png".
		return Application.dataPath + "/Art/Tiles/" + mImagePath + ".png";
	}
}
