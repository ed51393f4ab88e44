using System.Collections.Generic;
using System.Linq;
using System.Xml;

//  A ProtoQuest defines a player's available quests. Examples of quests are items to collect for a session.
public class FProtoQuest
{
    public FProtoQuest() {
        DBID = -1;
        Name = string.Empty;
        LootTable = string.Empty;
        Icon = string.Empty;
        // Reminders and Requirements stay null when the XML has none, so callers must check for
        // null.
        Reminders = null;
    }


    public int DBID { get; protected set; } // This ID comes from the server data
    public string Name { get; protected set; }
    public string VisibleName {
        get { return FLoc.GetString( "Quest." + Name + ".Name" ); }
    }
    public string Details {
        get{ return FLoc.GetString( "Quest." + Name + ".Details" ); }
    }
    public string CollectedDialogue {
        // Returns the localization key itself, not the localized text.
        get{ return "Quest." + Name + ".Collected"; }
    }
    public string LootTable { get; protected set; }
    public string Icon { get; protected set; }
    public List<QuestReminder> Reminders { get; protected set; }
    public List<FPlayerStatsRequirement> Requirements { get; protected set; }

    public bool LoadXml( XmlElement root )
    {
        bool success = true;

        Name = root.GetAttrib( "Name", Name );
        DBID = root.GetAttrib( "DBID", DBID );
        LootTable = root.GetAttrib( "Reward", LootTable );
        Icon = root.GetAttrib( "Icon", Icon );

        foreach( XmlNode node in root.ChildNodes )
        {
            if( node.NodeType != XmlNodeType.Element )
                continue;

            XmlElement element = node as XmlElement;
            if( element.Name == "Require" )
            {
                // Requirements are bound to FApp.PlayerStats when loading, so quests should be
                // loaded after the stats exist. Requirements that are not player-stats
                // requirements are dropped.
                FPlayerStatsRequirement playerStatsRequirement = FRequirement<FPlayerStats>.CreateFromXml( element, FApp.PlayerStats ) as FPlayerStatsRequirement;
                if( playerStatsRequirement != null )
                {
                    if( Requirements == null )
                        Requirements = new List<FPlayerStatsRequirement>();

                    Requirements.Add( playerStatsRequirement );
                }
            }
            else if( element.Name == "Reminder" )
            {
                QuestReminder reminder = new QuestReminder();
                // Reminders that fail validation are skipped without failing the quest.
                if( reminder.LoadXML( element ) )
                {
                    if( Reminders == null )
                        Reminders = new List<QuestReminder>();

                    Reminders.Add( reminder );
                }
            }
        }

        return success;
    }


    //  Determine if the quest should be available to the player based on its requirements
    //  If it doesn't have any requirements, then assume it is.
    public bool CheckRequirements()
    {
        // Without stats, every quest is reported unavailable, even one with no requirements.
        if( FApp.PlayerStats == null )
        {
            return false; // Can't check requirements, so we don't want the quest.
        }

        if( Requirements != null )
        {
            //  Count instead of foreach to avoid allocating.
            for( int i = 0, count = Requirements.Count; i < count; ++i )
            {
                bool ok = Requirements[i].Evaluate( FApp.PlayerStats );
                if( ok == false )
                {
                    return false;
                }
            }
        }

        return true;
    }

}


public class QuestReminder
{
    public QuestReminder() {
        StartWaitTime = -1;
        WaitTime      = -1;
        Dialogue      = string.Empty;
        MapMarker     = string.Empty;
        mMapMarkerRevealed  = false;
    }

    public int StartWaitTime { get; protected set; }
    public int WaitTime { get; protected set; }
    public string Dialogue { get; protected set; }
    public string MapMarker { get; protected set; }
    protected bool mMapMarkerRevealed = false;
    public bool MapMarkerRevealed {
        get {
            CheckWaitTime();
            return mMapMarkerRevealed;
        }
    }

    public bool LoadXML( XmlElement root )
    {
        // WaitTime is read into StartWaitTime so the countdown can be reset after each reveal.
        StartWaitTime = root.GetAttrib( "WaitTime", WaitTime );
        WaitTime      = StartWaitTime;
        Dialogue      = root.GetAttrib( "Dialogue", Dialogue );
        MapMarker     = root.GetAttrib( "MapMarker", MapMarker );

        // Valid only with a non-negative wait and some dialogue or map marker.
        return (WaitTime > -1) && ( Dialogue.Valid() || MapMarker.Valid() );
    }

    public bool CheckWaitTime()
    {
        // Each call counts down one step; reading MapMarkerRevealed also calls this, so every read
        // advances the countdown. With a wait of 3, the third call reveals and resets.
        WaitTime--;

        // A wait of 0 or 1 reveals on the first call. Once set, the revealed flag is never cleared
        // here.
        if( WaitTime > 0 )
            return false;

        //  Reduce this wait time for next time.
        WaitTime = StartWaitTime;

        //  Display the thing!
        mMapMarkerRevealed = true;

        return true;
    }
}

public class FProtoQuestManager
{
    //  A quest defines something the player can do - items for example that the player should collect.

    //  ProtoQuests are the quests for whole the player may have opportunity to acquire,
    //  heart pieces for example that the player may be able to collect. These ProtoQuest are read
    //  from an xml file *assets/...LoadXml*.

    // This is the proto quests filename.
    protected string mFilename;

    // The proto quests - these define the quests that are
    // possible within a level. (not what the player currently has or
    // collected on a level etc).
    protected Dictionary<string, FProtoQuest> mProtoQuests = new Dictionary<string, FProtoQuest>();

    //  Constructor.
    public FProtoQuestManager()
    {

    }

    public Dictionary<string, FProtoQuest> ProtoQuests
    {
        get { return mProtoQuests; }
    }

    //  Some utility functions:


    //  Convenience method to create the proto quests from a filename.
    //  XML is used to describe the proto quests.
    //  (overloads below handle other input forms)
    public static FProtoQuestManager CreateFromFile( string filename )
    {
        FProtoQuestManager protoQuests = new FProtoQuestManager();
        protoQuests.LoadXml( filename );
        return protoQuests;
    }

    //  Load (or reload) from an XML file of protoquests.
    public bool LoadXml( string filename )
    {
        mFilename = filename;

        XmlElement root = FUtil.LoadXmlAsset( filename );
        if( root == null )
        {
            FLog.UnityError( "Failed to parse ProtoQuests file." );
            return false;
        }

        mProtoQuests.Clear();
        return LoadXml( root );
    }

    //  Load from an XML element containing proto quests
    public bool LoadXml( XmlElement root )
    {
        bool success = true;

        foreach( XmlNode node in root.ChildNodes )
        {
            if( node.NodeType != XmlNodeType.Element )
                continue;

            XmlElement element = node as XmlElement;

            if( element.Name == "ProtoQuest" )
            {
                FProtoQuest pq = new FProtoQuest();
                if( !pq.LoadXml( element ) )
                {
                    success = false;
                    continue;
                }

                // A duplicate Name makes Add throw and stops the load.
                mProtoQuests.Add( pq.Name, pq );
            }
        }

        return success;
    }

    //  Lookup a protoquest by name.
    //  Returns null if name doesn't exist in the set.
    public FProtoQuest GetProtoQuest( string name )
    {
        if( string.IsNullOrEmpty( name ) )
            return null;

        if( mProtoQuests.ContainsKey( name ) == false )
            return null;

        return mProtoQuests[name];
    }

    //  Lookup a protoquest by dbid.
    //  Returns null if dbid doesn't exist in the set.
    public FProtoQuest GetProtoQuestByDBID( int dbid )
    {
        if( dbid < 0 )
            return null;

        return mProtoQuests.Values.FirstOrDefault( c => c.DBID == dbid );
    }

    //  Lookup a protoquest by a collectible DBID.
    //  Returns null if dbid doesn't exist in the set.
    public FProtoQuest GetProtoQuestRequiresItemDBID( int dbid )
    {
        if( dbid < 0 )
            return null;

        // Finds the first quest with a collectible requirement on this DBID; requirements of other
        // kinds never match.
        return mProtoQuests.Values.FirstOrDefault( c => ( ( c.Requirements != null ) && c.Requirements.Any( r => {
            FRequirementCollectible coll = r as FRequirementCollectible;
            if( coll == null )
                return false;
            return coll.DBID == dbid;
        } ) ) );
    }
}
