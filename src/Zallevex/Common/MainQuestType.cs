namespace Zallevex.Common
{
    /// <summary>
    /// Main type of a daily quest, stored as an int in the Quest table; no value is named in the code.
    /// </summary>
    public enum MainQuestType
    {
    }
}
