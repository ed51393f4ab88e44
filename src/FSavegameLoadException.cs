using System;

/// <summary>
/// Thrown when a savegame stream does not hold what the loader expects: a missing or mismatched
/// chunk, or data that ends too soon.
/// </summary>
public class FSavegameLoadException : Exception
{
    public FSavegameLoadException() : base("The savegame could not be loaded.")
    {
    }
}
