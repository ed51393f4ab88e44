// Stands in for the GameAnalytics SDK (an analytics service, not rebuilt): prints the events it is
// given.
using UnityEngine;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// The state of the progression an event reports.
    /// </summary>
    public enum GAProgressionStatus
    {
        Complete
    }

    /// <summary>
    /// The analytics service: each event is printed, nothing is sent.
    /// </summary>
    public class GameAnalytics : MonoBehaviour
    {
        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("GameAnalytics design event: " + eventName);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            Debug.Log("GameAnalytics progression event: " + progressionStatus + " " + progression01 + ":" + progression02 + ":" + progression03 + " score " + score);
        }
    }
}
