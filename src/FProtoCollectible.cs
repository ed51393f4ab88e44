using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

//  A collectible defines something beyond the basic quest data and items. Examples of collectibles are Gnomes, Eggos,
//  Heart Pieces, etc

//  ProtoCollectibles are the collectibles for which the player may have opportunity to acquire,
//  Heart Pieces for example that the player may be able to collect. These ProtoCollectible are read
//  from an xml file *assets/...LoadXml*.

public class FProtoCollectible
{
    //  Kind of collectible this thing is
    public enum Types
    {
        None          = 0,
        Gnome         = 1,
        HeartPiece    = 2,
        Eggo          = 3,
        Film          = 4,
        Character     = 5,
        QuestItem     = 6,
        DungeonItem   = 7,
        CharacterUpgrade = 8,
        Tool          = 9,
    }

    public FProtoCollectible() {
        DBID = -1;
        Type = Types.None;
        Name = string.Empty;
        NumberHeartPieces = 0;
        Permanent = false;
    }


    public int DBID { get; protected set; } // This ID comes from the server data.
    public Types Type { get; protected set; }
    public string Name { get; protected set; }
    public string VisibleName {
        get { return FLoc.GetString( "Collectible." + Name + ".Name" );  }
    }
    public string Details {
        get { return FLoc.GetString( "Collectible." + Name + ".Details" ); }
    }
    public int NumberHeartPieces { get; protected set; }// used by heart
    public bool Permanent { get; protected set; }       // used for character unlock

    public bool LoadXml( XmlElement root )
    {
        bool success = true;

        // Each attribute falls back to the current value, so missing attributes keep the
        // constructor defaults.
        Name = root.GetAttrib( "Name", Name );
        {
            var typeString = root.GetAttrib( "Type", Type.ToString() );
            // A Type string that does not parse leaves Type unchanged, None by default.
            if( string.IsNullOrEmpty( typeString ) == false )
            {
                Types type = Types.None;
                if( FEnum.TryParse( typeString, out type ) )
                    Type = type;
            }
        }
        DBID = root.GetAttrib( "DBID", DBID );
        NumberHeartPieces = root.GetAttrib( "HeartPieces", NumberHeartPieces );
        Permanent = root.GetAttrib( "Permanent", Permanent );
        // Always true, so one bad entry never rejects the whole file.
        return success;
    }
}

public class FProtoCollectibleManager
{
    //  A collectible defines something players can collect.
    //  Eggos, heart pieces, etc.

    //  ProtoCollectibles are the collectibles for whole the player may have opportunity to acquire,
    //  heart pieces for example that the player may be able to collect. These ProtoCollectible are read
    //  from an xml file *assets/...LoadXml*.

    // This is the proto collectibles filename.
    protected string mFilename;

    // The proto collectibles - these define the collectibles that are
    // possible within a level. (not what the player currently has or
    // collected on a level etc).
    protected Dictionary<string, FProtoCollectible> mProtoCollectibles = new Dictionary<string, FProtoCollectible>();



    //  Constructor.
    public FProtoCollectibleManager()
    {

    }

    public Dictionary<string, FProtoCollectible> ProtoCollectibles
    {
        get { return mProtoCollectibles; }
    }


    //  Some utility functions:


    //  Convenience method to create the proto collectibles from a filename.
    //  XML is used to describe the proto collectibles.
    //  (overloads below handle other input forms)
    public static FProtoCollectibleManager CreateFromFile( string filename )
    {
        FProtoCollectibleManager protoCollectibles = new FProtoCollectibleManager();
        protoCollectibles.LoadXml( filename );
        return protoCollectibles;
    }

    //  Load (or reload) from an XML file of protocollectibles.
    public bool LoadXml( string filename )
    {
        mFilename = filename;

        XmlElement root = FUtil.LoadXmlAsset( filename );
        if( root == null )
        {
            FLog.UnityError( "Failed to parse ProtoCollectibles file." );
            return false;
        }

        mProtoCollectibles.Clear();
        return LoadXml( root );
    }

    //  Load from an XML element containing proto collectibles
    public bool LoadXml( XmlElement root )
    {
        bool success = true;

        foreach( XmlNode node in root.ChildNodes )
        {
            if( node.NodeType != XmlNodeType.Element )
                continue;

            XmlElement element = node as XmlElement;
            // Only ProtoCollectible elements are read; other elements and non-element nodes are
            // skipped.
            if( element.Name == "ProtoCollectible" )
            {
                FProtoCollectible pc = new FProtoCollectible();
                if( !pc.LoadXml( element) )
                {
                    success = false;
                    continue;
                }
                // A duplicate Name makes Add throw and stops the load.
                mProtoCollectibles.Add( pc.Name, pc );
            }
        }

        return success;
    }


    //  Get the number of proto collectibles defined of a specific type (example: number of Gnomes, Eggo or HeartPiece)
    public int GetNumberProtoCollectibleOfType( FProtoCollectible.Types t )
    {
        int count = 0;
        foreach ( FProtoCollectible pc in mProtoCollectibles.Values )
        {
            if ( pc.Type == t ) 
                ++count;
        }
        
        return count;
    }

    //  Lookup a protocollectible by name.
    //  Returns null if name doesn't exist in the set.
    public FProtoCollectible GetProtoCollectible( string name )
    {
        if( string.IsNullOrEmpty( name ) )
            return null;

        if( mProtoCollectibles.ContainsKey( name ) == false )
            return null;

        return mProtoCollectibles[name];
    }

    //  Lookup a protocollectible by dbid.
    //  Returns null if dbid doesn't exist in the set.
    public FProtoCollectible GetProtoCollectibleByDBID( int dbid )
    {
        // Negative ids are never looked up, so the -1 default never matches.
        if( dbid < 0 )
            return null;

        // If more than one collectible shares a DBID, the first in dictionary order is returned.
        return mProtoCollectibles.Values.FirstOrDefault( c => c.DBID == dbid );
    }

    //  Creates a unique name for a collectible of the specified kind
    public string GetProtoCollectibleName( string protoName, int dbid )
    {
        // Append a unique identifier onto the end of the collectible kind.
        return string.Format( "{0}{1:D3}", protoName, dbid );
    }
}
