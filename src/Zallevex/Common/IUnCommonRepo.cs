namespace Zallevex.Common
{
    /// <summary>
    /// Hook for a data repository that lives outside the common code; GameRepo only keeps it.
    /// </summary>
    public interface IUnCommonRepo
    {
    }
}
