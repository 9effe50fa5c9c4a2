namespace Zallevex.Common
{
    /// <summary>
    /// Main type of a family quest, stored as an int in the FamilyQuest table; no value is named in the code.
    /// </summary>
    public enum FamilyMainQuestType
    {
    }
}
