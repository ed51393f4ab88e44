using UnityEngine;

/// <summary>
/// The FVersionLabel class is the component display the version string for the current build,
/// including all version constants
/// </summary>
public class FVersionLabel : FLabel
{
	/// <summary>
	/// Creates a new version label with the default style
	/// </summary>
	public FVersionLabel() : base("DefaultStyle", string.Empty, 16, true, true) { }

	/// <summary>
	/// Allcoates the label and populates the string with version data
	/// </summary>
	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();

		// The text is set after the base call so it is filled once the label is on the stage.
		Text = GetVersionString();
	}

	/// <summary>
	/// Gets the localized version string
	/// </summary>
	/// <returns>The version string.</returns>
	public static string GetVersionString()
	{
		// The "Version" localization entry receives the raw version string as its format argument.
		string str = FLoc.Format("Version", FVersionInfo.GetVersionString());
		return str;
	}
	
	static public Vector2 cVersionLabelSize = new Vector2(500,48);
}
