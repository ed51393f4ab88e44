/*
 * Captures a screenshot to a fixed file under the app's persistent data path, hands that file to
 * the native share call, and reports the share result to subscribers of ShareCompleteAction.
 * ShareToOS only starts the DoShareToOS coroutine, which waits for the capture coroutine to finish
 * before it checks for the file.
 */
using System.Collections;
using System;
using System.IO;

public static class FSocialManager
{
    public static event Action<bool> ShareCompleteAction
    {
        add
        {
            // To prevent duplicate subscriptions, remove all other subscriptions with this component first:
            mShareComplete -= value;
            mShareComplete += value;
        }
        remove
        {
            mShareComplete -= value;
        }
    }
    static event Action<bool> mShareComplete = null;

    public static readonly string cScreenshotPath = UnityEngine.Application.persistentDataPath + "/LatestScreenshot.jpg";
    public static readonly string cScreenshotUri = "file://" + cScreenshotPath;
     
    public static readonly string[] cIncludedHashtags = { "#StrangerThings" };

    static IEnumerator TakeScreenshot()
    {
        yield return FPluginRelay.Instance.StartCoroutine(FPluginRelay.Instance.TakeScreenshotInternal(cScreenshotPath, true, true, true));
    }

    public static void ShareToOS()
    {
       FGameUtil.StartCoroutine(DoShareToOS());
    }

    public static IEnumerator DoShareToOS()
    {
        yield return FGameUtil.StartCoroutine(TakeScreenshot());

        // If the capture produced no file, the coroutine ends here and no completion event is
        // raised.
        if (!File.Exists(cScreenshotPath))
        {
            FLog.Warning("DoShareToOS: Screenshot does not exist at path: " + cScreenshotPath);
            yield break;
        }

        bool success = NativeShare.Share(cScreenshotPath, "Stranger Things to Share");

        if (mShareComplete != null)
        {
            mShareComplete(success);
        }
    }
}
