// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: Social, the game-service API.
// There is no service: a local user signs in at once; progress and scores are printed.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>
    /// The active social platform (a local one unless the game sets another).
    /// </summary>
    public static class Social
    {
        private static ISocialPlatform sActive = new LocalSocialPlatform();

        public static ISocialPlatform Active
        {
            get { return sActive; }
            set { sActive = value ?? new LocalSocialPlatform(); }
        }

        public static ILocalUser localUser { get { return sActive.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Console.WriteLine("Social: progress " + achievementID + " = " + progress);
            if (callback != null)
            {
                callback(true);
            }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Console.WriteLine("Social: score " + score + " on " + board);
            if (callback != null)
            {
                callback(true);
            }
        }

        public static void ShowAchievementsUI()
        {
            Console.WriteLine("Social: show achievements");
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("Social: show leaderboards");
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);

        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    /// <summary>
    /// The platform of this machine: one user, who signs in when asked.
    /// </summary>
    public class LocalSocialPlatform : ISocialPlatform
    {
        private readonly LocalUser mUser = new LocalUser();

        public ILocalUser localUser { get { return mUser; } }
    }

    public class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        public string userName { get { return Environment.UserName; } }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Console.WriteLine("Social: signed in as " + userName);
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}
