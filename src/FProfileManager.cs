using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

//  This manages the player's data files.
//  It allows multiple profile (characters) per player.
//  Each profile has a PlayerData file and a PlayerMeta file.
//  Profiles are stored in a profiles file called PlayerProfiles.xml


public class FProfileManager
{
    //  Filename of the profiles file.
    protected const string sProfilesFilename = "PlayerProfiles.xml";

    //  Default profile name which is set to active if no profiles are
    //  defined or nothing gets set manually.
    protected const string sDefaultProfileName = "Default";
    public static string sOnlineProfileName = "Online";
    public static string sOfflineProfileName = "Offline";
    protected static FSaveFile sSaveFile = null;
    protected static Dictionary<string, Profile> sProfiles = new Dictionary<string, Profile>();
    protected static string sActiveProfileName = null;

    //  Private constructor - no public constructor necessary.
    FProfileManager()
    {
    }

    //  mActiveChanged is fired when ActiveProfile changes.
    //  mProfileListChanged is fired on any change to the set of Profiles.
    protected static event System.Action mActiveChanged;
    protected static event System.Action mProfileListChanged;

    public static void AddActiveChangedEvent( System.Action action )
    {
        // Removing before adding keeps a handler from being registered twice, so calling this
        // repeatedly still fires the action once per change.
        mActiveChanged -= action;
        mActiveChanged += action;
    }
    public static void RemoveActiveChangedEvent( System.Action action )
    {
        mActiveChanged -= action;
    }
    public class Profile
    {
        //  Create a profile from its XML element.
        public static Profile Create( XmlElement profileXml )
        {
            string name = profileXml.GetAttribute( "Name" );

            string localFilename = profileXml.GetChildValue( "LocalFilename", string.Empty );
            string metaFilename = profileXml.GetChildValue( "MetaFilename", string.Empty );

            // Older profile entries only have a "Filename" child, so an empty LocalFilename falls
            // back to it and the meta name is derived by swapping "Data" for "Meta", e.g.
            // "PlayerData_A.xml" gives "PlayerMeta_A.xml".
            if( localFilename == string.Empty )
                localFilename = profileXml.GetChildValue( "Filename", string.Empty );
            if( metaFilename == string.Empty )
                metaFilename = localFilename.Replace( "Data", "Meta" );

            //  Determine online / offline based on the child element.
            XmlElement isOnline = profileXml.GetChild( "Online" );
            XmlElement isOffline = profileXml.GetChild( "Offline" );

            bool bOnline = false;
            bool bEmulatedOnline = false;
            if( isOnline != null )
            {
                bOnline = true;
                bEmulatedOnline = isOnline.GetAttrib( "Emulate", false );
                // Without Steam, a non-emulated online profile is always turned into an emulated
                // one.
                if( !FConfig.UseSteam && !bEmulatedOnline )
                {
                    FLog.UnityLog( "Forcing EmulatedOnline to true because UseSteam=false" );
                    bEmulatedOnline = true;
                }
            }

            // A profile with neither child is only logged and still loads as offline.
            if( ( isOnline == null ) && ( isOffline == null ) )
            {
                FLog.UnityError( "Profile does not have the mode set correctly for online or offline" );
            }

            Profile profile = new Profile( name, bOnline, bEmulatedOnline, localFilename, metaFilename );
            profile.mOnline = bOnline;
            profile.mEmulatedOnline = bEmulatedOnline;
            // A missing SaveTime passes an empty string to XmlConvert.ToDateTime, which throws;
            // Init catches that, logs the whole profiles file as failed to load and falls back to
            // the default profile.
            profile.mSaveTime = System.Xml.XmlConvert.ToDateTime( profileXml.GetChildValue( "SaveTime", string.Empty ), XmlDateTimeSerializationMode.Local );

            return profile;
        }

        public XmlElement ToXmlElement( XmlDocument doc )
        {
            XmlElement profileRoot = doc.CreateElement( "Profile" );

            //  Add name of profile.
            profileRoot.AddAttribute( "Name", mName );

            //  Add the online / offline child element.
            if( Online )
            {
                // Emulate records the emulated flag so it is kept in the file across reloads.
                profileRoot.AddChild( "Online", string.Empty, "Emulate", mEmulatedOnline );
            }
            else
            {
                profileRoot.AddChild( "Offline", string.Empty );
            }

            //  Name of file we'll use to save the profile in
            profileRoot.AddChild( "SaveTime", System.Xml.XmlConvert.ToString( mSaveTime, XmlDateTimeSerializationMode.Local ) );
            profileRoot.AddChild( "LocalFilename", mLocalFilename );
            profileRoot.AddChild( "MetaFilename", mMetaFilename );

            return profileRoot;
        }

        public string Name
        {
            get { return mName; }
        }
        public System.DateTime SaveTime
        {
            get { return mSaveTime; }
        }
        public string LocalFilename
        {
            get { return mLocalFilename; }
        }
        public string MetaFilename
        {
            get { return mMetaFilename; }
        }
        public bool Online
        {
            get { return mOnline; }
        }
        public bool EmulatedOnline
        {
            get { return mEmulatedOnline; }
        }
        public bool OnlineNotEmulated
        {
            get { return mOnline && !mEmulatedOnline; }
        }

        public override string ToString()
        {
            return String.Format( "Profile '{0}': LocalFilename='{1}', MetaFilename='{2}', SaveTime={3}", mName, mLocalFilename, mMetaFilename, mSaveTime );
        }


        //  Constructor.
        //  If the filenames are null, they are set based on the profile name.
        //  Otherwise, specific filenames can be provided.
        public Profile( string name, bool online, bool emulatedOnline, string localFilename = null, string metaFilename = null )
        {
            // Null filenames are derived from the name, e.g. name "B" gives "PlayerData_B.xml" and
            // "PlayerMeta_B.xml".
            if( localFilename == null )
            {
                localFilename = String.Format( "PlayerData_{0}.xml", name );
            }
            if( metaFilename == null )
            {
                metaFilename = String.Format( "PlayerMeta_{0}.xml", name );
            }
            mName = name;
            mLocalFilename = localFilename;
            mMetaFilename = metaFilename;
            mOnline = online;
            mEmulatedOnline = emulatedOnline;
        }

        //  If this profile is active, update profile's local member variables
        public void Update()
        {
            // The save time only moves forward while player data is loaded.
            if( FApp.PlayerData != null )
            {
                mSaveTime = System.DateTime.Now;
            }
        }

        //  Some convenience in determining if this profile is the active one.
        public bool Active
        {
            get { return ( this == FProfileManager.ActiveProfile ); }
        }
        public bool IsDefault
        {
            get { return mName == sDefaultProfileName; }
        }
        public bool IsDeletable
        {
            get { return ( !Active && !IsDefault ); }
        }
        public bool Empty
        {
            // A profile counts as empty until its save time has been set, either by Update or from
            // the file.
            get { return mSaveTime == System.DateTime.MinValue; }
        }


        public string Status
        {
            get
            {
                // Reading Status on the active profile has the side effect of refreshing its save
                // time.
                if( Active )
                {
                    // If this is the active profile, update its information.
                    Update();
                }

                StringBuilder builder = new StringBuilder();
                builder.Append( "Online: " );
                builder.Append( Online.ToString() );
                if( Online )
                {
                    builder.Append( "EmulatedOnline: " );
                    builder.Append( EmulatedOnline.ToString() );
                }
                builder.Append( "\nSave Time: " );
                builder.Append( mSaveTime.ToLongDateString() );

                return builder.ToString();
            }
        }

        //  Delete the profile's data and meta files
        public void CleanUp()
        {
            // The default profile's files are never deleted through here.
            if( IsDefault )
            {
                // Whoa, don't delete the default ones!
                return;
            }

            FSaveFile saveFile = new FSaveFile( mLocalFilename, true, true, false, true, true );
            saveFile.Delete();
            saveFile = new FSaveFile( mMetaFilename, true, true, false, true, true );
            saveFile.Delete();
        }

        //  Member variables
        protected string mName;
        protected string mLocalFilename;
        protected string mMetaFilename;
        protected bool mOnline;
        protected bool mEmulatedOnline;
        protected System.DateTime mSaveTime = System.DateTime.MinValue;
    }



    //  The set of *all* profiles
    public static Dictionary<string, Profile> Profiles
    {
        get { return sProfiles; }
    }

    public static List<Profile> ProfilesSorted
    {
        get{
            var names = new List<string>( sProfiles.Keys );
            // The default profile always sorts first; the others follow in ordinal-culture string
            // order.
            names.Sort( ( a, b ) => {
                if( a == b ) return 0;
                if( a == sDefaultProfileName ) return -1; // Default Should be first.
                if( b == sDefaultProfileName ) return 1;
                return a.CompareTo( b );
            } );

            var profiles = new List<Profile>( sProfiles.Count );
            foreach( var name in names )
            {
                profiles.Add( sProfiles[name] );
            }
            return profiles;
        }
    }

    //  Get the active profile
    public static Profile ActiveProfile
    {
        // Throws KeyNotFoundException if no profile is active yet or the active name is not in the
        // set.
        get { return sProfiles[sActiveProfileName]; }

        //  Make the specified one active (it must exist first!)
        set
        {
            // A profile not in the set is silently ignored: nothing is saved and no event fires.
            if( sProfiles.ContainsKey( value.Name ) )
            {
                //  Save the current profile before changing.
                sProfiles[sActiveProfileName].Update();

                // The active name changes before Save so the profiles file records the new one.
                sActiveProfileName = value.Name;

                //  Save the profiles to disk immediately
                Save();

                // Save Player Data (May be null on first get, but that is okay)
                if( FApp.PlayerData == null )
                    return;

                //  Copy over
                int tHighestBuildNumberSeen = FApp.PlayerData.HighestBuildNumberSeen;

                //  Reload upgradeable data
                FApp.ResetUpgradeableData();
                FApp.ReloadPlayerData();

                //  Restore the values that we copied...
                FApp.PlayerData.HighestBuildNumberSeen = tHighestBuildNumberSeen;

                // The restored value is written straight into the newly loaded profile's data.
                FApp.PlayerData.Save();

                // Tell the anyone that wants to know.
                if( mActiveChanged != null )
                {
                    mActiveChanged();
                }
            }
        }
    }


    //  Utility function for GUI stuff to test if a profile exists.
    public static bool HasProfile( string profileName )
    {
        return sProfiles.ContainsKey( profileName );
    }


    //  Set a profile active (by name) and then load its data file
    //  Returns false if profile could not be set to active, true if it was.
    public static bool SetActive( string profileName )
    {
        // Returns false for unknown names and for null entries, instead of throwing.
        if( sProfiles.ContainsKey( profileName ) && ( sProfiles[profileName] != null ) )
        {
            ActiveProfile = sProfiles[profileName];
            return true;
        }

        return false;
    }


    //  Startup method - must be called early in the boot process
    public static void Init()
    {
        //  This is the profiles file - it defines all the locally available profiles(characters) that the
        //  player can choose to operate on.
        sSaveFile = new FSaveFile( sProfilesFilename, true, true, true, true, true );
        sSaveFile.Load();
        string saveData = sSaveFile.DataAsUTF8String;

        // With no profiles file, the default profile plus an online profile are created and the
        // online one is made active.
        if( saveData == null )
        {
            //  Populate with default profile info
            PopulateDefault();

            AddProfile( sOnlineProfileName, true, false );
            // AddProfile has already saved once, and SetActive saves again with the new active
            // name.
            SetActive( sOnlineProfileName );
        }
        else
        {
            XmlDocument doc = new XmlDocument();

            try
            {
                doc.LoadXml( saveData );

                //  Get the root element
                XmlElement root = doc.DocumentElement;
                if( root == null )
                {
                    FLog.UnityError( "Failed to load/parse player profiles" );
                }
                else
                {
                    // Load must come first so that SetActive finds the active profile in the set.
                    Load( root );

                    //  Do stuff with file data
                    SetActive( sActiveProfileName );
                }
            }
            catch( System.Exception e )
            {
                FLog.UnityError( "Failed to load/parse player data: " + e );
                if( !sProfiles.ContainsKey( sDefaultProfileName ) )
                    PopulateDefault();
                if( sActiveProfileName == null || !sProfiles.ContainsKey( sActiveProfileName ) )
                    sActiveProfileName = sDefaultProfileName;
            }
        }
    }

    //  Add a profile to the set
    //  The profile's data and meta filenames are based on its name
    //  If no name is given, a letter is used as the name (starting with A)
    public static void AddProfile( string name, bool online, bool emulatedOnline )
    {
        // Picks the first free single letter "A", "B", ... that is not already a key; past "Z" the
        // loop keeps going through other characters.
        if( name == null )
        {
            int tAscii = 65; // starting with 'A'
            do
            {
                name = ( (char)tAscii ).ToString();
                tAscii++;
            } while( sProfiles.ContainsKey( name ) );
        }
        // Duplicate names are only logged; the existing profile is kept unchanged.
        if( sProfiles.ContainsKey( name ) )
        {
            FLog.UnityError( "Already have a profile named '" + name + "'" );
            return;
        }

        Profile profile = new Profile( name, online, emulatedOnline );
        sProfiles.Add( name, profile );

        //  Save the profiles to disk immediately
        Save();

        if( mProfileListChanged != null )
        {
            mProfileListChanged();
        }
    }


    // Delete a profile with a given name
    public static void DeleteProfile( string name )
    {
        // An unknown name does nothing and fires no event.
        if( sProfiles.TryGetValue( name, out Profile profile ) )
        {
            //  Remove from dictionary.
            sProfiles.Remove( name );

            //  Clean up file(s) for that profile
            profile.CleanUp();
            //  Save the profiles to disk immediately
            Save();
            if( mProfileListChanged != null )
            {
                mProfileListChanged();
            }
        }
    }

    //  Save the profiles file.
    protected static void Save()
    {
        XmlElement root = FCoreUtil.CreateXmlDoc( "Profiles", "Active", sActiveProfileName );

        //  Add all the sub profiles
        foreach( KeyValuePair<string, Profile> kvp in sProfiles )
        {
            //  Save it
            root.AppendChild( kvp.Value.ToXmlElement( root.OwnerDocument ) );
        }

        // Requires Init to have created sSaveFile; calling this before Init throws.
        sSaveFile.Save( root );
    }

    //  Load the profiles file.
    protected static void Load( XmlElement root )
    {
        //  Load all the sub profiles
        XmlNodeList profiles = root.SelectNodes( "Profile" );
        foreach( XmlNode node in profiles )
        {
            Profile profile = Profile.Create( (XmlElement)node );
            // Duplicate Name attributes in the file make Dictionary.Add throw, and Init catches
            // and logs that.
            sProfiles.Add( profile.Name, profile );
        }

        //  The name of the active profile
        string activeName = root.GetAttribute( "Active" );
        // An unknown or missing Active attribute falls back to "Default", even if no profile has
        // that name.
        if( sProfiles.ContainsKey( activeName ) )
        {
            sActiveProfileName = activeName;
        }
        else
        {
            sActiveProfileName = sDefaultProfileName;
        }
    }


    //  Populate the default profiles (default profile and meta filenames)
    protected static void PopulateDefault()
    {
        //  Use the default data and meta file names       
        Profile profile = new Profile( sDefaultProfileName, true, false, "PlayerData.xml", "PlayerMeta.xml" );

        //  Set the time to now
        profile.Update();

        //  Add to dictionary
        sProfiles.Add( sDefaultProfileName, profile );

        //  Set the active profile name
        sActiveProfileName = sDefaultProfileName;
    }
}
