namespace Zallevex.Common.Entities
{
    /// <summary>
    /// Steps of entering a gym from the map: interactive-gym request, gym login, lock-on.
    /// </summary>
    public enum GymInteractStatus
    {
        Idle,
        Request,
        Login,
        Lockon,
        Failed,
    }
}
