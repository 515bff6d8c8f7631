using UnityEngine;

/// <summary>
/// Tells whether the device is too small for the full game.
/// </summary>
public static class LowEndDetection
{
    private const int LOW_END_MEMORY_MB = 1024;

    public static bool IsLowEnd
    {
        get { return SystemInfo.systemMemorySize <= LOW_END_MEMORY_MB; }
    }
}
