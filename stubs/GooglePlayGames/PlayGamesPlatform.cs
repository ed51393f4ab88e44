// Stands in for the Google Play Games plugin (a sign-in service, not rebuilt): activating it makes it
// Social's platform, and its user is the engine stand-in's local user, who signs in at once.
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The plugin's settings; the game uses the defaults.
    /// </summary>
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    /// <summary>
    /// The Play Games social platform, signing in the local user.
    /// </summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform sInstance;

        protected ILocalUser mLocalUser;

        public static bool DebugLogEnabled { get; set; }

        public ILocalUser localUser
        {
            get { return mLocalUser; }
        }

        /// <summary>
        /// Makes the platform, with the user of the platform Social has now.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            sInstance = new PlayGamesPlatform();
            sInstance.mLocalUser = Social.localUser;
            if (DebugLogEnabled)
            {
                Debug.Log("PlayGamesPlatform: initialized");
            }
        }

        /// <summary>
        /// Makes the platform Social's active one.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            if (sInstance == null)
            {
                InitializeInstance(new PlayGamesClientConfiguration());
            }
            Social.Active = sInstance;
            if (DebugLogEnabled)
            {
                Debug.Log("PlayGamesPlatform: activated");
            }
            return sInstance;
        }
    }
}
