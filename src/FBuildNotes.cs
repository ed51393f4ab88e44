using System;

/// <summary>
/// One build-notes entry of the news feed: the core build it belongs to, its date and its text.
/// </summary>
public class FBuildNotes
{
    public int CoreBuildNumber { get; set; }
    public DateTime DateTime { get; set; }
    public string Text { get; set; }
}
