namespace Zallevex.JsonContractor
{
    /// <summary>
    /// Result codes of a catch; en_CatchState means the hero was caught.
    /// </summary>
    public enum en_Hero_add
    {
        en_CatchState = 1
    }
}
