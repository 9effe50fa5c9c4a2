namespace Zallevex.Common
{
    /// <summary>
    /// Avatar gender as the player's gender int: 0 male, anything else female. MALE is the
    /// repository's spelling of Male.
    /// </summary>
    public enum AvatarGender
    {
        Male = 0,
        MALE = 0,
        Female = 1
    }
}
