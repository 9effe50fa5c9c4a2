namespace Zallevex.Common
{
    /// <summary>
    /// Kind of limit-skill effect, stored as an int in the LimitSkillClass table; no value is named in the code.
    /// </summary>
    public enum LimitSkillType
    {
    }
}
