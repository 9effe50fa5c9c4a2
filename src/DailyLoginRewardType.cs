/// <summary>
/// Kind of daily-login reward slot; any other value is the accumulated-days slot.
/// </summary>
public enum DailyLoginRewardType
{
    EveryDay = 0
}
