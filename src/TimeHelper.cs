using UnityEngine;

/// <summary>
/// Time that keeps running while the game is paused or time-scaled.
/// </summary>
public static class TimeHelper
{
    public static float realtimeSinceStartup
    {
        get { return Time.realtimeSinceStartup; }
    }
}
