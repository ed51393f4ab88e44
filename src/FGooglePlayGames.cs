/*
 * Drives Google Play Games features on Android by calling void Java methods on the current Unity
 * activity through JNI. Init must run first to fetch the activity that every call goes through.
 * IsAvailable and IsAuthenticated are set from outside, and they decide which Java method each
 * public call makes, or whether it makes one at all.
 */
using UnityEngine;

public class FGooglePlayGames
{
    protected static bool sAuthenticated = false;

    public static bool IsAvailable { get; set; }
    /// <summary>
    /// The setter stores only a value that differs from the current one.
    /// </summary>
    public static bool IsAuthenticated
    {
        get { return sAuthenticated; }
        set
        {
            if (value != sAuthenticated)
            {
                sAuthenticated = value;

                if (value)
                {
                }
            }
        }
    }

    public static void Init()
    {
        AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        mActivity = ajc.GetStatic<AndroidJavaObject>("currentActivity");

        CallVoidMethod("initGooglePlayGames");
    }
    
    public static void Login()
    {
        if (IsAvailable)
        {
            CallVoidMethod("authGooglePlay");
        }
    }

    public static void Logout()
    {
        if (IsAuthenticated)
        {
            CallVoidMethod("signOutGooglePlay");
        }
    }

    /// <summary>
    /// When the player is not signed in but the service is available, this starts sign-in instead
    /// of showing the screen; ShowLeaderboardUI does the same.
    /// </summary>
    public static void ShowAchievementsUI()
    {
        if (IsAuthenticated)
        {
            CallVoidMethod("showGooglePlayAchievements");
        }
        else if (IsAvailable)
        {
            CallVoidMethod("authGooglePlay");
        }
    }

    public static void ShowLeaderboardUI()
    {
        if (IsAuthenticated)
        {
            CallVoidMethod("showGooglePlayLeaderboards");
        }
        else if (IsAvailable)
        {
            CallVoidMethod("authGooglePlay");
        }
    }

    public static void ReportProgress(string achievementID, float progress)
    {
        if (IsAuthenticated)
        {
            // The JNI signature takes a String and a float and returns void; the ID is passed as a
            // newly created Java UTF string.
            jvalue[] jArgs = new jvalue[2];
            jArgs[0].l = AndroidJNI.NewStringUTF(achievementID);
            jArgs[1].f = progress;

            CallVoidMethod("publishGooglePlayAchievement", "(Ljava/lang/String;F)V", jArgs);
        }
    }

    public static void ReportScore(string leaderboardID, long score)
    {
        if (IsAuthenticated)
        {
            jvalue[] jArgs = new jvalue[2];
            jArgs[0].l = AndroidJNI.NewStringUTF(leaderboardID);
            // The C# long fills the jvalue's 64-bit j slot, matching the J in the signature.
            jArgs[1].j = score;

            CallVoidMethod("reportLeaderboardScore", "(Ljava/lang/String;J)V", jArgs);
        }
    }

    /// <summary>
    /// Passes sign-in readiness on to FAchievementManager.Authenticated.
    /// </summary>
    private static void ServiceReadyEvent()
    {
        FAchievementManager.Authenticated();
    }

    protected static void CallVoidMethod(string methodName)
    {
        // The parameterless form uses the signature "()V" with an empty argument array.
        CallVoidMethod(methodName, "()V", new jvalue[]{});
    }

    protected static void CallVoidMethod(string methodName, string signature, jvalue[] args)
    {
        // The method ID is looked up by name and signature on every call, and this needs mActivity
        // to have been set by Init.
        System.IntPtr methodID = AndroidJNIHelper.GetMethodID(mActivity.GetRawClass(), methodName, signature);
        AndroidJNI.CallVoidMethod(mActivity.GetRawObject(), methodID, args);
    }

    protected static AndroidJavaObject mActivity = null;
}
