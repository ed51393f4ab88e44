// Stands in for the native share plugin (the phone's share sheet, not rebuilt): prints what it is
// asked to share and reports it shared.
using UnityEngine;

/// <summary>
/// Shares a file and text through the operating system.
/// </summary>
public static class NativeShare
{
    public static bool Share(string filePath, string text)
    {
        Debug.Log("NativeShare: " + filePath + " \"" + text + "\"");
        return true;
    }
}
