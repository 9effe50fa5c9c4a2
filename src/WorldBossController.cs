using System.Collections.Generic;

/// <summary>
/// Keeps what the player learned about each world boss (by schedule and position id) while on
/// the map; a boss not marked otherwise is alive.
/// </summary>
public class WorldBossController
{
    Dictionary<string, WorldBossStatus> mStatus = new Dictionary<string, WorldBossStatus>();

    static string Key(int scheduleId, int enterId)
    {
        return string.Format("{0}_{1}", scheduleId, enterId);
    }

    public WorldBossStatus GetWorldBossStatus(int scheduleId, int enterId)
    {
        WorldBossStatus status;
        if (mStatus.TryGetValue(Key(scheduleId, enterId), out status))
            return status;
        return WorldBossStatus.Alive;
    }

    public void DisableCurrentWorldBoss(int scheduleId, int enterId, WorldBossStatus status)
    {
        mStatus[Key(scheduleId, enterId)] = status;
    }
}
