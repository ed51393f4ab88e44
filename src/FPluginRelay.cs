/*
 * A single relay object, created by Init and kept across scene loads, hosts handlers for
 * application pause and focus events, custom URLs and string status callbacks. Each frame it
 * writes any pending player save. Custom URLs that arrive before AppInitComplete are queued and
 * replayed afterwards. An item link sends an HTTP request carrying a random value, and
 * ParseItemResponse rebuilds the response's SHA1 signature from a salt, the item id, that random
 * value and the granted items before it shows them. The screenshot and bug report coroutines hide
 * pages, capture the screen, zip files and hand them to FEmail.
 */
using UnityEngine;
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Xml;
using System.Collections;
using System.Collections.Generic;




public class FPluginRelay : MonoBehaviour {
	/// <summary>
	/// Only Init assigns this, and the static wrappers (DisableUI, ReportBug, TakeScreenshot)
	/// dereference it, so Init must run before any of them.
	/// </summary>
	public static FPluginRelay Instance = null;
	protected static bool mNeedsLandscapeReverseHack = false;
	protected static bool mHasFocus = false;
	/// <summary>
	/// Stays false until AppInitComplete, and while it is false HandleCustomURL only appends to
	/// mPendingURLs.
	/// </summary>
	protected bool mReadyForURLs = false;
	protected List<string> mPendingURLs = new List<string>();

	public static bool HasFocus { get { return mHasFocus; } }
	public static bool IsAppShuttingDown { get; protected set; }

	/// <summary>
	/// IsTakingScreenshot is true from just before the capture frames until the pixels are read,
	/// and ScreenshotShowUI holds the showUI choice for that capture, so other code can check both.
	/// </summary>
	public static bool IsTakingScreenshot { get; protected set; }
	public static bool ScreenshotShowUI { get; protected set; }

	/// <summary>
	/// Set by BadHashEvent when FSaveFile raises its bad hash event; nothing shown here clears it.
	/// </summary>
	public bool BadHashHackFlag;


	/// <summary>
	/// In play mode this creates the relay on a new GameObject that survives scene loads and
	/// subscribes it to FSaveFile.BadHashEvent; outside play mode only the screenshot flags are
	/// reset and Instance stays null.
	/// </summary>
	public static void Init() {
		IsTakingScreenshot = false;
		ScreenshotShowUI = false;

		if (Application.isPlaying) {
			GameObject relayObject;
			relayObject = new GameObject("zPluginRelay");
			DontDestroyOnLoad(relayObject);
			Instance = relayObject.AddComponent<FPluginRelay>();

			FSaveFile.BadHashEvent += Instance.BadHashEvent;
		}
	}

	public void BadHashEvent() {
		BadHashHackFlag = true;
	}

	/// <summary>
	/// RealSave runs at most once per frame here, whether the save was needed or queued, and cursor
	/// limits are synced each frame only while the app has focus.
	/// </summary>
	public void Update() {
		if (FApp.Instance != null  &&  FApp.PlayerData != null) {
			if (FApp.PlayerData.NeedSave  ||  FApp.PlayerData.QueuedSave) {
				FApp.PlayerData.RealSave();
			}
		}

		// global cursor sync
		if (HasFocus) {
			FApp.SyncCursorLimits();
		}
	}

	public void OnApplicationPause(bool pause) {
		if (pause) {
			FApp.WillResignActive();
		} else {
			FApp.DidBecomeActive();
		}
	}

	/// <summary>
	/// The focus state is stored statically so HasFocus can gate the per-frame cursor sync, and
	/// gaining focus syncs at once instead of waiting for the next Update.
	/// </summary>
	public void OnApplicationFocus(bool focus) {
		mHasFocus = focus;

		if (focus) {
			FApp.SyncCursorLimits();
		}
	}

	public void NewsUpdated(string newsJSON) {
	}

	public void FAppConfigSaved(string unused) {
		FLog.UnityLog("plugin relay FAppConfigSaved", null);
		FApp.ConfigSaved();
	}


	public static void DisableUI(float time) {
		Instance.StartCoroutine(Instance.DisableUIInternal(time));
	}
	public IEnumerator DisableUIInternal(float time) {
		yield return new WaitForEndOfFrame();
	}


	/// <summary>
	/// Once ready, a URL with either recognized prefix has the prefix stripped and is acted on only
	/// if the rest starts with "Items/". A URL matching the host and path patterns goes to
	/// HandleGameUri, and any other URL is opened externally.
	/// </summary>
	public void HandleCustomURL(string url) {
		if (!mReadyForURLs) {
			mPendingURLs.Add(url);
			FLog.UnityLog("defer custom url: " + url, null);
			return;
		}

		FLog.UnityLog("HandleCustomURL: " + url, null);
		string legendurl = null;
		if (url.StartsWith("legend://")) {
			legendurl = FCoreUtil.TrimPrefix(url, "legend://");
		} else if (url.StartsWith("http://legendapp.dordelin.com/")) {
			legendurl = FCoreUtil.TrimPrefix(url, "http://legendapp.dordelin.com/");
		}

		// new Uri throws on a string that is not an absolute URI, and this happens before any
		// branch runs.
		Uri httpurl = new Uri(url);

		if (legendurl!= null) {
			if (legendurl.StartsWith("Items/")) {

				/*
legend://Items/<itemid>

If response is good, app receives:

<grant id="id_in_database" sig="...hash...">
    <itemStat name="itemName" amount="amount" displayName="xxx" />
</grant>

where sig = SHA1( token salt + id_in_database + client supplied random + sequence of XML elements containing itemName, amount). 

				*/
				string itemID = FCoreUtil.TrimPrefix(legendurl, "Items/");
				FLog.UnityLog("process item link, id: " + itemID, null);
				FApp.TrackEvent("ItemsURL");

				// The SHA1 hex of a fresh nonce plus the player GUID is sent as r and passed to
				// ParseItemResponse, which mixes it into the expected signature so a grant only
				// checks out for this request.
				string random = FCoreUtil.SHA1HashToString(NonceInt().ToString() + FApp.PlayerData.PlayerGuid);
				string itemurl = FConfig.ItemGrantAddress + "?id=" + itemID + "&app=Legend&r=" + random;
				FLog.UnityLog("item url: " + itemurl, null);
				try {
					HTTP.Request request = new HTTP.Request("GET", itemurl);
					request.Send((HTTP.Response response) => {
						ParseItemResponse(response.Text, itemID, random);
					});
				} catch (Exception e) {
					FLog.UnityLog("item request err: " + e.ToString(), null);
				}

			}

		} else if (Regex.Match(httpurl.Host, @"^*\.facebook.com$").Success  &&  Regex.Match(httpurl.AbsolutePath, @"^/[^/]+/cavemaniagame[/?]?").Success) {
			HandleGameUri(httpurl);
		} else {
			Application.OpenURL(url);
		}
	}

	protected static void HandleGameUri(Uri uri) {
	}

	/// <summary>
	/// Four bytes from the cryptographic generator are read as a uint and reduced modulo
	/// 2147483646, so the result is 0..2147483645 and never negative as an int; for example
	/// 4294967295 gives 4294967295 - 2*2147483646 = 3.
	/// </summary>
	private static int NonceInt() {
		byte[] buf = new byte[4];
		new RNGCryptoServiceProvider().GetBytes(buf);
		return (int)(BitConverter.ToUInt32(buf, 0) % 2147483646u);
	}




	/// <summary>
	/// Pushes the bug report page when it exists and is not already on stage; otherwise DoReportBug
	/// starts with empty name and comments and asks for them itself.
	/// </summary>
	public static void ReportBug() {
		bool doSimpleCommentPageMethod = true;
		if (doSimpleCommentPageMethod  &&  FApp.HUD.PageBugReport != null  &&  !FApp.HUD.PageBugReport.OnStage) {
			FApp.HUD.PushPage(FApp.HUD.PageBugReport);
		} else {
			Instance.StartCoroutine(Instance.DoReportBug(string.Empty, string.Empty));
		}
	}

	public static void ReportBug(string reporterName, string comments) {
		Instance.StartCoroutine(Instance.DoReportBug(reporterName, comments));
	}

	/// <summary>
	/// Two calls within the same millisecond return the same path.
	/// </summary>
	public static string GetScreenshotName(bool jpg) {
		string screenshotPath;
		screenshotPath = FUtil.PersistentDataPath + "/Screenshot " + DateTime.Now.ToString("yyyy-dd-M.HH-mm-ss.fff");
		if (jpg) {
			screenshotPath += ".jpg";
		} else {
			screenshotPath += ".png";
		}
		return screenshotPath;
	}

	public static void TakeScreenshot(string path, bool jpg, bool showUI, bool showPause) {
		Instance.StartCoroutine(Instance.TakeScreenshotInternal(path, jpg, showUI, showPause));
	}
	/// <summary>
	/// Unless showPause is set, the pause and bug report pages are switched to screenshot mode. The
	/// world is undimmed, antialiasing is turned off and the flags are set, then frames render
	/// before the screen is read, and everything is restored afterwards.
	/// </summary>
	public IEnumerator TakeScreenshotInternal(string path, bool jpg, bool showUI, bool showPause) {
		if (FApp.HUD != null) {
			if (!showPause) {
				if (FApp.HUD.PagePause != null) {
					FApp.HUD.PagePause.ScreenShotOn();
				}
				if (FApp.HUD.PageBugReport != null) {
					FApp.HUD.PageBugReport.ScreenShotOn();
				}
			}
		}
		if (FApp.World != null) {
			FApp.World.DimWorld(false);
		}
		// The old antialiasing level is kept so it can be restored after the capture.
		int oldAA = QualitySettings.antiAliasing;
		if (oldAA != 0) {
			QualitySettings.antiAliasing = 0;
		}
		IsTakingScreenshot = true;
		ScreenshotShowUI = showUI;
		// The waits let frames render with the changed state; reading after WaitForEndOfFrame
		// captures a finished frame, and an extra frame is allowed when UI is shown.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if (showUI) {
			yield return new WaitForEndOfFrame();
		}

		// File.Delete does not throw when the file is absent, so any earlier file at this path is
		// simply replaced.
		File.Delete(path);
		// The RGB24 texture has the screen's size, so ReadPixels copies the whole screen from its
		// origin.
		var tempTex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		tempTex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		tempTex.Apply();
		IsTakingScreenshot = false;
		byte[] bytes;
		if (jpg) {
			bytes = tempTex.EncodeToJPG(90);
		} else {
			bytes = tempTex.EncodeToPNG();
		}

		// The texture is destroyed once it is encoded; only the byte array is written out.
		UnityEngine.Object.Destroy(tempTex);
		File.WriteAllBytes(path, bytes);
		if (FApp.HUD != null) {
			if (!showPause) {
				if (FApp.HUD.PagePause != null) {
					FApp.HUD.PagePause.ScreenShotOff();
				}
				if (FApp.HUD.PageBugReport != null) {
					FApp.HUD.PageBugReport.ScreenShotOff();
				}
			}
		}
		if (FApp.World != null) {
			FApp.World.DimWorld(true);
		}
		QualitySettings.antiAliasing = oldAA;
	}

	public static string GetSavegameName(string stem) {
		string savegamePath;
		savegamePath = stem + "_" + DateTime.Now.ToString("yyyy-dd-M.HH-mm-ss.fff");
		return savegamePath;
	}
	/// <summary>
	/// When FConfig.BugButtonOpensForum is set, email is turned off and the forum is opened
	/// instead. The screenshot coroutine, with UI on and pages hidden, finishes before anything
	/// else happens.
	/// </summary>
	public IEnumerator DoReportBug(string reporterName, string comments) {
		bool shouldEmail = true;
		bool shouldGoToForum = false;
		if (FConfig.BugButtonOpensForum) {
			shouldEmail = !FConfig.BugButtonOpensForum;
			shouldGoToForum = FConfig.BugButtonOpensForum;
		}

		string screenshotPath = GetScreenshotName(true);
		yield return StartCoroutine(TakeScreenshotInternal(screenshotPath, true, true, false));

		// If GetComments runs it overwrites both out values, replacing the "unknown" default; a
		// false result cancels the report after the screenshot has already been saved.
		if (string.IsNullOrEmpty(reporterName)) {
			reporterName = "unknown";
		}
		if (string.IsNullOrEmpty(comments)  &&  shouldEmail  && shouldEmail) {
			bool result = FApp.GetComments("Bug Report -- Describe the Issue", true, out reporterName, out comments);
			if (!result) {
				yield break;
			}
		}

		string subject = "Legend Bug Report -- Version: " + FVersionInfo.GetVersionString() + " / " + FVersionInfo.Branch + " (" + DateTime.Now.ToString() + ")";
		string body = "From: " + reporterName;
		body +=  "\n\nComments: \n\n";
		body += comments;
		body += "\n\n-------------------------------------------------------\n";
		body += "Details: " + subject + "\n";
		body += "-------------------------------------------------------\n\n";

		FLog.Log(body);

		List<string> filenameList = new List<string>();
		FApp.AddDefaultBugReportFiles(filenameList);

		string zipfilePath = null;
		zipfilePath = FUtil.PersistentDataPath + "/BugReport-" + DateTime.Now.ToString("yyyy-dd-M.HH-mm-sss.fff") + ".zip";
		try {

			// Files are stored uncompressed. Each file is added inside its own try so one failure
			// does not stop the rest, and FileShare.ReadWrite allows files that are still open for
			// writing to be read.
			using (ZipStorer zip = ZipStorer.Create(zipfilePath, string.Empty)) {
				try {
					// Add screenshot first, for identification purposes (and to make the email have a nice attachment name).
					if (File.Exists(screenshotPath)) {
						string fileName = Path.GetFileName(screenshotPath);
						zip.AddFile(ZipStorer.Compression.Store, screenshotPath, fileName, string.Empty);
					}
				} catch (Exception e) {
					FLog.UnityError(e.Message);
				}

				foreach (string filename in filenameList) {
					try {
						if (File.Exists(filename)) {
							string fileName = Path.GetFileName(filename);
							var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
							zip.AddStream(ZipStorer.Compression.Store, fileName, stream, DateTime.Now, string.Empty);
						}
			        } catch (Exception e) {
						FLog.UnityError(e.Message);
			        }
				}
			}
		} catch (Exception e) {
			// This outer catch covers failure to create the zip; whether a zip was made is checked
			// later with File.Exists.
			FLog.UnityError(e.Message);
		}

		if (shouldEmail) {
			string recipient = FConfig.BugReportEmail;
			string bcc = FConfig.BugReportBCC;

			// With a zip, it is the only attachment and the screenshot path is cleared because the
			// image is already inside it; without one, the raw file list is attached and the
			// screenshot is passed separately at quality 0.9.
			bool hasValidZip = false;
			hasValidZip = File.Exists(zipfilePath);
			string[] attachments = (hasValidZip)? (new string[] { zipfilePath }) : filenameList.ToArray();
			screenshotPath = (hasValidZip) ? null : screenshotPath;

			bool useSimpleEmailAPI = true;
			if (useSimpleEmailAPI || !FEmail.CanShowComposer()) {
				// Just email it using the convenient API, if the composer is not set up.
				FEmail.APISendWithImageAndFiles(recipient, bcc, subject, body, screenshotPath, 0.9f, attachments, null, null, true);
			} else {
				// Present email composer interface to user.

				FEmail.ShowComposerWithImageAndFiles(recipient, bcc, subject, body, screenshotPath, 0.9f, attachments, null, null, true);
			}
		}

		if (shouldGoToForum) {
			Application.OpenURL("http://example.com");
		}
	}




	/// <summary>
	/// The ready flag is set before the replay so the replayed HandleCustomURL calls do not append
	/// to the list being enumerated, which would throw; the list is cleared only afterwards.
	/// </summary>
	public void AppInitComplete() {
		FLog.UnityLog("app init complete", null);

		mReadyForURLs = true;
		foreach (string url in mPendingURLs) {
			HandleCustomURL(url);
		}
		mPendingURLs.Clear();
	}

	public void ChartboostDidShowInterstitial(string param) {
	}

	public void ChartboostDidFailToLoadInterstitial(string param) {
	}


	#region XML response request

	/// <summary>
	/// ParseItemResponse derives the salt by subtracting, from each UTF-8 byte of the stored
	/// string, the table byte at that index modulo the table length.
	/// </summary>
	protected static byte[] cObfuscator = { 1, 0, 2, 2, 3, 0, 1, 4, 3, 1, 2 };
	protected static string cSlightlyObfuscatedSalt = "SALT_PLACEHOLDER";

	/// <summary>
	/// Returns true only when a verified grant has been shown in a dialog. The response is rejected
	/// for empty text, a root not named grant (its text is logged), a missing sig, or an id
	/// attribute that differs from the requested id.
	/// </summary>
	public static bool ParseItemResponse(string text, string id, string random)
	{

		if (string.IsNullOrEmpty(text)) {
			FLog.UnityLog("item link, no response", null);
			return false;
		}

		var doc = new XmlDocument();
		// A null resolver stops the parser from fetching external resources that the document
		// references.
		doc.XmlResolver = null;
		try {
			doc.LoadXml(text);

			XmlElement grant = doc.DocumentElement;
			if (grant == null) {
				FLog.UnityLog("Failed to parse response", null);
				return false;
			}
			if (grant.Name != "grant") {
				FLog.UnityLog("error response: " + grant.InnerText, null);
				return false;
			}

			string sig = grant.GetAttrib("sig");
			if (string.IsNullOrEmpty(sig)) {
				FLog.UnityLog("missing sig", null);
				return false;
			}

			string id_check = grant.GetAttrib("id");
			if (string.IsNullOrEmpty(id_check)) {
				FLog.UnityLog("missing id", null);
				return false;
			}
			if (id != id_check) {
				FLog.UnityLog("id mismatch", null);
				return false;
			}


			byte[] salt_bytes = Encoding.UTF8.GetBytes(cSlightlyObfuscatedSalt);
			for (int i=0; i<salt_bytes.Length; i++) {  salt_bytes[i] -= cObfuscator[i % cObfuscator.Length];  }
			string salt = Encoding.UTF8.GetString(salt_bytes);


			// Only child elements with a name and a positive amount (0 is the default) are signed
			// and listed. For example, items gem 5 and coin 20 yield salt+id+random+"gem5coin20"
			// and the message lines "gem x5" and "coin x20".
			string shaSource = salt + id + random;
			string messageText = "";
			foreach (XmlNode nodeRaw in grant.ChildNodes) {
				if (nodeRaw.NodeType != XmlNodeType.Element) { continue; }
				XmlElement node = nodeRaw as XmlElement;
				string name = node.GetAttrib("name");
				if (name == null) { continue; }
				int amount = node.GetAttrib("amount", 0);
				if (amount <= 0) { continue; }
				// Appending name and amount values for checking a signature.
				shaSource += name;
				shaSource += amount.ToString();
				string displayName = node.GetAttrib("displayName");
				if (string.IsNullOrEmpty(displayName)) { displayName = name; }
				messageText += displayName + " x" + amount.ToString() + "\n";
			}

			string local_sig = FCoreUtil.SHA1HashToString(shaSource);
			FLog.UnityLog("sig: " + sig + " localSig: " + local_sig, null);
			// The hex strings must match exactly, so the server's sig has to use the same format
			// as FCoreUtil.SHA1HashToString.
			if (local_sig != sig) {
				FLog.UnityLog("invalid sig", null);
				return false;
			}

			// With no HUD, a valid grant still returns false and no dialog is shown.
			if (FApp.HUD != null) {
				FApp.HUD.OpenOkDialog(FLoc.GetString("ItemLink.Title"), messageText);
				return true;
			}

		} catch (Exception e) {
			FLog.UnityLog("Failed to load/parse response: " + e.ToString(), null);
		}

		return false;
	}

	#endregion XML response request


	/// <summary>
	/// "Succeeded" marks the service available; "Failed" and any other string clear it, and an
	/// unknown string is logged as it arrived.
	/// </summary>
	public void OnGooglePlayGamesInit(string status) {
		switch (status) {
			case "Succeeded":
				UnityEngine.Debug.Log("Google play games init succeeded");
				FGooglePlayGames.IsAvailable = true;
				break;
			case "Failed":
				UnityEngine.Debug.Log("Google play games init failed");
				FGooglePlayGames.IsAvailable = false;
				break;
			default:
				UnityEngine.Debug.Log("Google play games init failed (Unknown status string '" + status + "'");
				FGooglePlayGames.IsAvailable = false;
				break;
		}
	}

	/// <summary>
	/// Same mapping as the init handler, but it drives IsAuthenticated.
	/// </summary>
	public void OnGooglePlayGamesAuth(string status) {
		switch (status) {
			case "Succeeded":
				UnityEngine.Debug.Log("Google play games auth succeeded");
				FGooglePlayGames.IsAuthenticated = true;
				break;
			case "Failed":
				UnityEngine.Debug.Log("Google play games auth failed");
				FGooglePlayGames.IsAuthenticated = false;
				break;
			default:
				UnityEngine.Debug.Log("Google play games auth failed (Unknown status string '" + status + "'");
				FGooglePlayGames.IsAuthenticated = false;
				break;
		}
	}

	/// <summary>
	/// Because the relay survives scene loads, this normally runs at shutdown or when the object is
	/// destroyed explicitly.
	/// </summary>
	public void OnDestroy() {
		FFileWatcher.Shutdown();
		FApp.DestroyWorld(false);
	}

	/// <summary>
	/// At exit the engine calls OnApplicationQuit before OnDestroy, so code running during
	/// destruction can see this flag.
	/// </summary>
	public void OnApplicationQuit() {
		IsAppShuttingDown = true;
	}

}
