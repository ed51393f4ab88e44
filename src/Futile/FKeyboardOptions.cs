using UnityEngine;

/// <summary>
/// How an on-screen keyboard is opened for text entry.
/// </summary>
public class FKeyboardOptions
{
    public TouchScreenKeyboardType KeyboardType { get; set; }
    public bool Autocorrect { get; set; }
    public bool Multiline { get; set; }
    public bool Secure { get; set; }
}
