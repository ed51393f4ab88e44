/*
 * Provides static hooks for achievement and leaderboard UI and score reporting; the private
 * service-ready callback logs the event and then calls FAchievementManager.Authenticated().
 */
using UnityEngine;

public class FGameCircle {

	public FGameCircle() {
	}

	public static void Init() {
	}

	public static void ShowAchievementsUI () {
	}

	public static void ShowLeaderboardUI () {
	}

	public static void ReportProgress (string achievementID, float progress) {
	}

	public static void ReportScore (string leaderboardID, int score) {
	}
	
	// Callbacks ----------------------------------------------------------------------------------

	private static void ServiceReadyEvent()
	{
		Debug.Log("serviceReadyEvent");
		FAchievementManager.Authenticated();
	}

}
