using System;

/// <summary>
/// Memory figures for debug readouts.
/// </summary>
public static class FMemDebug
{
    /// <summary>
    /// Bytes of managed memory in use.
    /// </summary>
    public static long GetMemUsage()
    {
        return GC.GetTotalMemory(false);
    }
}
