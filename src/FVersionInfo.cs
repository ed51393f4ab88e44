using System;

/// <summary>
/// The FVersionInfo class contains version data for Mibezo Core and the project that uses it.
/// </summary>
public class FVersionInfo
{
	/// <summary>
	/// Build number in the form of yyyymmdd
	/// </summary>
	protected static int mBuildNumber = -1;
	
	/// <summary>
	/// Core binary build number, this is the last six digits of mBuildNumber.
	/// </summary>
	protected static int mCoreBuildNumber = -1;
	
	/// <summary>
	/// Version Number - major sku version of the client.
	/// </summary>
	protected static int mMajorVersionNumber = -1;
	
	/// <summary>
	/// Version Number - minor version of the client, associated with a patch.
	/// </summary>
	protected static int mMinorVersionNumber = -1;
	
	/// <summary>
	/// Version string in the form of VersionNumber.MajorRevision.MinorRevision
	/// </summary>
	protected static string mVersionString;
	
	/// <summary>
	/// Game's branch name (production, beta, demo)
	/// </summary>
	public static string Branch = "unset";
	
	/// <summary>
	/// Version# string embedded in VersionNumber.txt
	/// </summary>
	public static string VersionNumberString = "0.0.0";
	
	/// <summary>
	/// Gets or sets the build number.
	/// </summary>
	/// <value>The build number.</value>
	public static int BuildNumber
	{
		get { return mBuildNumber; }
		set { mBuildNumber = value; }
	}

	/// <summary>
	/// Gets or sets the core build number.
	/// </summary>
	/// <value>The core build number.</value>
	public static int CoreBuildNumber
	{
		get { return mCoreBuildNumber; }
		set { mCoreBuildNumber = value; }
	}

	/// <summary>
	/// Gets or sets the major version number.
	/// </summary>
	/// <value>The major version number.</value>
	public static int MajorVersionNumber
	{
		get { return mMajorVersionNumber; }
		set { mMajorVersionNumber = value; }
	}

	/// <summary>
	/// Gets or sets the minor version number.
	/// </summary>
	/// <value>The minor version number.</value>
	public static int MinorVersionNumber
	{
		get { return mMinorVersionNumber; }
		set { mMinorVersionNumber = value; }
	}

	/// <summary>
	/// Gets the compound core build number.
	/// </summary>
	/// <value>The compound core build number.</value>
	public static string CompoundCoreBuildNumber
	{
		get
		{
			string number = CoreBuildNumber.ToString();
			number += "-final";
			return number;
		}
	}

	/// <summary>
	/// Public key provided by Google Play developer console, needed to initialize revenue manager and verify in-app billing
	/// </summary>
	public static string GooglePlayPublicKey = "TODO GET KEY";

	/// <summary>
	/// Facebook application ID used to authenticate Facebook users.
	/// </summary>
	public static string FacebookAppID = string.Empty;

	/// <summary>
	/// Twitter application ID used to authenticate Twitter users.
	/// </summary>
	public static string TwitterAppID = string.Empty;

	/// <summary>
	/// The distribution variant for the build (region)
	/// This value defines a build variant name and should never be local to game logic.
	/// You wouldn't want a class of players to get a different client.
	/// eg: NorthAmerica, worldwide, etc..
	/// </summary>
	public static string BuildVariant = "worldwide";
	
	/// <summary>
	/// Loads version constants from cs asset files (only done in Core)
	/// </summary>
	public static void Init()
	{
		LoadVersion();

		// verify the current build configuration and log that to the console.
		string buildNotice = "release";
		buildNotice += " BUILD_FINAL";

		// The result looks like "1.2.3 (240115) -- release BUILD_FINAL (20240115)", using the
		// values LoadVersion just read.
		mVersionString = VersionNumberString + " (" + CoreBuildNumber + ") -- " + buildNotice;
		mVersionString += " (" + BuildNumber;
		mVersionString += ")";
	}
	
	/// <summary>
	/// Loads the version constants from the asset files (done in all projects that use core)
	/// </summary>
	public static void LoadVersion()
	{
		// A missing asset becomes an empty string so Trim does not throw and TryParse fails
		// cleanly.
		string buildString = FUtil.LoadTextAsset("Data/BuildNumber") ?? string.Empty;
		buildString = buildString.Trim();

		if (int.TryParse(buildString, out mBuildNumber))
		{
			// Keeps the last six digits. For example, 20240115 becomes 240115.
			mCoreBuildNumber = mBuildNumber % 1000000;
		}
		else
		{
			// A failed TryParse sets the output to zero, so both numbers are reset to the -1
			// sentinel.
			mBuildNumber = -1;
			mCoreBuildNumber = -1;
		}

		string version = FUtil.LoadTextAsset("Data/VersionNumber.txt");
		if (version != null)
		{
			version = version.Trim();
			// An asset that is empty or only whitespace leaves the previous value, "0.0.0" by
			// default, in place.
			if (version.Length > 0)
			{
				VersionNumberString = version;
			}
		}

		mMajorVersionNumber = -1;
		mMinorVersionNumber = -1;
		// At least two dot-separated parts are needed; "1.4.2" gives major 1 and minor 4.
		if (!string.IsNullOrEmpty(VersionNumberString))
		{
			string[] splitVersionNumber = VersionNumberString.Split('.');
			if (splitVersionNumber.Length >= 2)
			{
				// Minor is read only if major parses; a failed parse leaves zero rather than -1 in
				// that field.
				if (int.TryParse(splitVersionNumber[0], out mMajorVersionNumber))
				{
					int.TryParse(splitVersionNumber[1], out mMinorVersionNumber);
				}
			}
		}

		string branch = FUtil.LoadTextAsset("Data/Branch.txt");
		if (branch != null)
		{
			branch = branch.Trim();
			if (branch.Length > 0)
			{
				Branch = branch;
			}
		}
	}
	
	/// <summary>
	/// Gets the version string (spew of build variant stuffs)
	/// </summary>
	/// <returns>The version string.</returns>
	public static string GetVersionString()
	{
		// Null means Init has not run yet; LoadVersion alone never builds this string.
		if (mVersionString == null)
		{
			return "(unknown)";
		}
		return mVersionString;
	}
}
