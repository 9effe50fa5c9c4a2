namespace Zallevex.Common
{
    /// <summary>
    /// What the local player's avatar is doing (PlayerGhost); idle is also the follower's action
    /// type 0 (FollowerActionInfo.type: 0 idle, 1 egg, 2 explore).
    /// </summary>
    public enum ActionType
    {
        None,
        Idle,
        Walk,
        Run,

        idle = 0,
    }
}
